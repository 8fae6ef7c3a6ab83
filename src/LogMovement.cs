/*
 * Moves the "LogBody" child back and forth along local z as a looping state machine. After
 * setMoving(true) it waits the given delay, eases in over MOVE_IN_TIME, stays in, snaps out over
 * MOVE_OUT_TIME with an optional sound, stays out briefly and returns to In. setMoveDirection is
 * the only place the state changes, and it enables the body's collider only during Out.
 * setMoving(false) stops the loop and puts the body back at minMoveRange. animationTimeCounter is
 * shared by all phases and reset at each transition.
 */
using System;
using UnityEngine;

public class LogMovement : MonoBehaviour
{
	private enum MoveDirection {
		None = 0,
		FirstTimeDelay,
		In,
		StayIn,
		Out,
		StayOut
	}

	private MoveDirection mCurrentMoveDirection = MoveDirection.None;
	private static float STAY_IN_TIME = 1;
	private static float STAY_OUT_TIME = 0.05f;
	private static float MOVE_OUT_TIME = 0.1f;
	private static float MOVE_IN_TIME = 1;
	private float animationTimeCounter = 0;


	//In local coordinate
	// minus : Out z,
	// plus : In z
	private float minMoveRange = -0.48f;
	/// <summary>
	/// The range spans 0.38 units; the Out formula goes from minMoveRange (-0.48) to maxMoveRange
	/// (-0.1).
	/// </summary>
	private float maxMoveRange = -0.1f;

	private float logZPosition;

	private float firstTimeDelayTime;

	private GameObject mLogBody;
	private Collider mCollider;

	private AudioSource mAudioSourse;

	// Use this for initialization
	void Start ()
	{
		//Find Log Body
		Transform[] childTransformArray = gameObject.transform.GetComponentsInChildren<Transform>();
		for(int i = 0; i < childTransformArray.Length; i++) {
			if(childTransformArray[i].gameObject.name.Equals("LogBody")) {
				mLogBody = childTransformArray[i].gameObject;
				mCollider = mLogBody.GetComponent<Collider>();
			}
		}


		mAudioSourse 					= gameObject.GetComponent<AudioSource>();

		// Applying the initial None state here leaves the collider disabled from the start.
		setMoveDirection(mCurrentMoveDirection);

	}

	private void setMoveDirection(MoveDirection moveDirection) {
		mCurrentMoveDirection = moveDirection;

		if(mCollider != null) {
			//When out, colider on;
			if(mCurrentMoveDirection == MoveDirection.Out) {
				mCollider.enabled = true;
			}
			else {
				mCollider.enabled = false;
			}
		}
		
	}
	
	public void setMoving(bool bMoving, float pfirstTimeMoveDelay = 0) {

		// The delay is stored on every call, even when the state does not change.
		firstTimeDelayTime = pfirstTimeMoveDelay;


		// Only starts from None, so calling setMoving(true) while already moving does not restart
		// the cycle.
		if(bMoving && mCurrentMoveDirection.Equals(MoveDirection.None)) {
			setMoveDirection(MoveDirection.FirstTimeDelay);
		}
		else if(!bMoving && !mCurrentMoveDirection.Equals(MoveDirection.None)) {
			// Stopping disables the collider and resets the body's z to minMoveRange.
			setMoveDirection(MoveDirection.None);

			//Init
			mLogBody.transform.localPosition = new Vector3(mLogBody.transform.localPosition.x, mLogBody.transform.localPosition.y, minMoveRange);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		//if no wating, do animation
		if(!mCurrentMoveDirection.Equals(MoveDirection.None)) {

			animationTimeCounter += Time.deltaTime;
			if(mCurrentMoveDirection.Equals(MoveDirection.FirstTimeDelay)) {
				// With the default delay of 0, this switches to In on the first frame.
				if(animationTimeCounter >= firstTimeDelayTime) {
					animationTimeCounter = 0;
					setMoveDirection(MoveDirection.In);
				}
			}
			else if(mCurrentMoveDirection.Equals(MoveDirection.In)) {
				float percent = Easing.EaseIn(1 - animationTimeCounter, EasingType.Cubic);
				// MOVE_IN_TIME is 1, so the divisor leaves the 0.38 range unchanged; the eased
				// value of 1 - t scales that range above minMoveRange.
				logZPosition = percent * ((maxMoveRange - minMoveRange) / MOVE_IN_TIME) + minMoveRange;
				if(animationTimeCounter > MOVE_IN_TIME) {
					animationTimeCounter = 0;
					setMoveDirection(MoveDirection.StayIn);
				}
			}
			else if(mCurrentMoveDirection.Equals(MoveDirection.StayIn)) {
				if(animationTimeCounter > STAY_IN_TIME) {
					animationTimeCounter = 0;
					setMoveDirection(MoveDirection.Out);
					//if sound on, play sound
					if(Singleton<GameManager>.Instance.playerData.general.mSoundsEnabled) {
						// The sound plays only if the player's sound setting is on.
						mAudioSourse.Play();
					}
				}
			}
			else if(mCurrentMoveDirection.Equals(MoveDirection.Out)) {
				// Linear: at t = 0.05 the position is 0.05 × 3.8 - 0.48 = -0.29, reaching about
				// -0.1 at 0.1 s.
				logZPosition = (animationTimeCounter) * ((maxMoveRange - minMoveRange) / MOVE_OUT_TIME) + (minMoveRange);
				if(animationTimeCounter > MOVE_OUT_TIME) {
					animationTimeCounter = 0;
					setMoveDirection(MoveDirection.StayOut);
				}
			}
			else if(mCurrentMoveDirection.Equals(MoveDirection.StayOut)) {
				if(animationTimeCounter > STAY_OUT_TIME) {
					animationTimeCounter = 0;
					setMoveDirection(MoveDirection.In);
				}
			}
			
			// During FirstTimeDelay, StayIn and StayOut logZPosition keeps its last value; before
			// any movement that value is 0.
			mLogBody.transform.localPosition = new Vector3(mLogBody.transform.localPosition.x, mLogBody.transform.localPosition.y, logZPosition);
		}
	}
}
