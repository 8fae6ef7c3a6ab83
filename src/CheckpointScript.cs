/*
 * Raises a checkpoint's child Flag to a fixed height. MarkCheckpoint animates it upward in Update,
 * while MarkCheckpointAlreadyReached snaps it to the top, or, if called before Start has found the
 * flag, sets a pending flag that Start then applies.
 */
using UnityEngine;

public class CheckpointScript : MonoBehaviour {

	private static float FLAG_MOVE_SPEED = 1.0f;
	private static float FLAG_TOP_POSITION = 0.69f;
	private GameObject mCheckpoinFlag;
	private bool isFlagGoingUp;

	public bool checkpointReached;

	private bool mCheckpointPendingMarkReached;

	// Use this for initialization
	void Start () {
		// Only direct children are searched; without one named Flag the field stays null.
		foreach (Transform child in transform) {
			if (child.name == "Flag") {
				mCheckpoinFlag = child.gameObject;
				break;
			}
		}

	
		if (mCheckpointPendingMarkReached) {
			MarkCheckpointAlreadyReached ();
		}
	}
	
	// Update is called once per frame
	void Update () {

		if (isFlagGoingUp) {
			// Climbs 1 unit per second, e.g. 0.016 per frame at 60 fps, until it reaches 0.69 and
			// is clamped there.
			mCheckpoinFlag.transform.localPosition = new Vector3(mCheckpoinFlag.transform.localPosition.x, mCheckpoinFlag.transform.localPosition.y + Time.deltaTime*FLAG_MOVE_SPEED, mCheckpoinFlag.transform.localPosition.z);

			if (mCheckpoinFlag.transform.localPosition.y >= FLAG_TOP_POSITION) {
				mCheckpoinFlag.transform.localPosition = new Vector3(mCheckpoinFlag.transform.localPosition.x, FLAG_TOP_POSITION, mCheckpoinFlag.transform.localPosition.z);
				isFlagGoingUp = false;
			}

		}

	}

	public void MarkCheckpoint() {
		isFlagGoingUp = true;
		this.checkpointReached = true;
	}

	public void MarkCheckpointAlreadyReached() {

		if (mCheckpoinFlag != null) {
			mCheckpoinFlag.transform.localPosition = new Vector3 (mCheckpoinFlag.transform.localPosition.x, FLAG_TOP_POSITION, mCheckpoinFlag.transform.localPosition.z);
		} else {
			mCheckpointPendingMarkReached = true;
		}

		this.checkpointReached = true;

	}

}
