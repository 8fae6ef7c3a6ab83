using UnityEngine;

/// <summary>
/// Spins slowly and bobs around its start height. Each swing picks a new random turning point up to
/// 0.05 away.
/// </summary>
public class FloatingItemScript : MonoBehaviour {

	private static float MAX_RANGE_POSITION = 0.05f;

	private enum MovingStateEnum {
		GoingDown,
		GoingUp
	};

	private MovingStateEnum mMovingState;


	private float mEndPosition;
	private float mOriginalPosition;

	// Use this for initialization
	void Start () {
		mOriginalPosition = gameObject.transform.localPosition.y;
		mEndPosition = mOriginalPosition;
	}
	
	// Update is called once per frame
	void Update () {

		gameObject.transform.Rotate (new Vector3 (Time.deltaTime*10, Time.deltaTime*10, 0));

		// Starts in GoingDown with the end equal to the start height, so the first frame flips it
		// to GoingUp.
		switch (mMovingState) {

		case MovingStateEnum.GoingDown:
			// Translate moves straight up or down in world space at 0.02 units per second, so a
			// 0.05 swing takes up to 2.5 s.
			gameObject.transform.Translate (new Vector3 (0, -Time.deltaTime/50.0f, 0), Space.World);
			if (gameObject.transform.localPosition.y < mEndPosition) {
				mMovingState = MovingStateEnum.GoingUp;
				mEndPosition = mOriginalPosition + Random.Range(0,MAX_RANGE_POSITION);
			}
			break;

		case MovingStateEnum.GoingUp:
			gameObject.transform.Translate (new Vector3 (0, Time.deltaTime/50.0f, 0), Space.World);
			if (gameObject.transform.localPosition.y > mEndPosition) {
				mMovingState = MovingStateEnum.GoingDown;
				mEndPosition = mOriginalPosition - Random.Range(0,MAX_RANGE_POSITION);
			}
			break;
		}
	}
}
