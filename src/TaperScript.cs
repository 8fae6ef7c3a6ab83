/*
 * Drives one taper, a floor segment of the tower, together with the hazards and items attached to
 * it. setTaperFloorObject must hand over the floor object and collider before setTaperParams
 * applies a TaperParamsVO. setTaperParams runs one setter per feature, and each setter builds or
 * destroys its prefab child and copies values into mTaperParams. While GameManager reports
 * GameRunning, Update runs the timed ghost, fire spitter, vanish and bad ball cycles, and
 * FixedUpdate moves the floor according to moveParams. Other scripts advance state through
 * OnCharacterEnter, ActivateTrigger, ItemCollected and the checkpoint methods, and results go out
 * as EventManagerScript events.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]

public class TaperScript : MonoBehaviour
{

	/// <summary>
	/// Current state of every feature on this taper. The setters write into it field by field, and
	/// Update and FixedUpdate read and advance it. setTaperParams ends by making it refer to the
	/// params object it was given.
	/// </summary>
	public TaperParamsVO mTaperParams = new TaperParamsVO (0);
	// Taper Floor GameObject
	public GameObject mTaperFloor;
	// Taper floor GameObject for the In movement type. We need it to show the inner part of the taper
	public GameObject mTaperFloorForInOutTaper;
	/// <summary>
	/// Local X offset of the floor when the In movement is fully in. The floor's X and Z scale
	/// become 1 plus this value, which gives 0.65 at that point.
	/// </summary>
	private static float TAPER_IN_POSITION = -0.35f;
	/// <summary>
	/// Its local Y is added to the world height computed for the Right movement, because that
	/// movement sets the floor's world position directly.
	/// </summary>
	public GameObject towerGameObject;
	public int floorIndex;
	/// <summary>
	/// Progress of the Right movement, measured in full turns. It rises while moving right and
	/// falls while moving left, and both the angle and the extra height are derived from it.
	/// </summary>
	private float sideMovementCounter = 0;

	// Taper split GameObject
	public GameObject mItemGameObject;
	/// <summary>
	/// Element child created by setElement (portal, pillar, window or hole). It is destroyed when a
	/// new element replaces one that was not None.
	/// </summary>
	public GameObject mElementGameObject;
	// Log GameObject and Script
	public GameObject mLogGameObject;
	/// <summary>
	/// Size of the bounds of the log's "log ring" renderer, shared by every taper. Zero means it
	/// has not been measured yet, so setLog measures it on the first log it creates.
	/// </summary>
	private static Vector3 logRingBounds = Vector3.zero;
	public LogMovement mLogMovementScript;
	// FireSpitter GameObject;
	public GameObject mFireSpitterGameObject;
	// Trigger GameObject
	public GameObject mTriggerGameObject;
	// TaperJumper GameObejct
	public GameObject mJumperGameObject;
	// FastForward GameObject
	public GameObject mFastForwardGameObject;
	// Collider
	private Collider mCollider;
	// Taper floor movement is based on his angle.
	// Each time a character pass through a taper floor this angle is increased and the new position is calculated
	public float angle = 0f;

	// taper floor properties
	private Vector3 mTaperFloorOriginalPosition;
	/// <summary>
	/// Floor's local position and Euler rotation, captured the first time setMovementType runs.
	/// Later calls restore the floor to these values before applying a new movement.
	/// </summary>
	private Vector3 mTaperFloorOriginalRotation;
	/// <summary>
	/// Half of the level's floor height. The vertical movements clamp their offset at this value
	/// times movementLength.
	/// </summary>
	private float mHalfFloorHeight;
	/// <summary>
	/// Scratch vector reused on each fixed step for the In movement's floor scale.
	/// </summary>
	private Vector3 mTmpScaleVector = new Vector3 ();
	/// <summary>
	/// Speed of the vertical movements, set in setMovementType as floorHeight * 2 / moveTimeSec *
	/// movementLength. FixedUpdate applies half of it per second.
	/// </summary>
	private float mVerticalMovementHeightPerSec;
	/// <summary>
	/// Speed of the Right movement, tapperWidthLongSide / moveTimeSec * movementLength. Divided by
	/// 10, it becomes full turns per second.
	/// </summary>
	private float mHorizontalMovementHeightPerSec;
	/// <summary>
	/// Seconds since the last bad ball decision. It is reset to 0 whenever a new interval is drawn.
	/// </summary>
	private float mBadBallCreationTimeCounter;
	/// <summary>
	/// Seconds to wait before the next bad ball. -1 marks that no interval has been drawn yet, and
	/// setBallParams restores this value when the feature is activated.
	/// </summary>
	private float mNextBadBallCreationTime = -1f;

	/// <summary>
	/// Advances the per-frame timers. The ghost block is a chain of else-ifs, so the ghost moves
	/// through at most one state per frame. The fire spitter, vanish and ball blocks run
	/// independently of it in the same frame.
	/// </summary>
	void Update ()
	{
		// Do stuff only if the game is running
		if (Singleton<GameManager>.Instance.gameState == GameManager.GameState.GameRunning) {
			// Ghost state toggle switcher
			if (mTaperParams.ghostParams.isActive &&
			    mTaperParams.ghostParams.state == TaperGhostParamsVO.State.WaitingForCreation) {
				// WaitingForCreation counts down creationTime, which OnCharacterEnter loaded into
				// timeCounter.
				mTaperParams.ghostParams.timeCounter -= Time.deltaTime;
				if (mTaperParams.ghostParams.timeCounter <= 0) {
					mTaperParams.ghostParams.state = TaperGhostParamsVO.State.Creating;
					Singleton<AudioManager>.Instance.playGhostCreate ();
					// The ghost is built from the Ghost resource and parented with
					// worldPositionStays true. It is then snapped to the taper's local origin with
					// zero world rotation.
					GameObject ghostPrefab = (GameObject)Resources.Load ("Ghost");
					GameObject ghostGameObject = Instantiate (ghostPrefab);
					ghostGameObject.transform.SetParent (gameObject.transform, true);
					ghostGameObject.transform.localPosition = Vector3.zero;
					ghostGameObject.transform.eulerAngles = Vector3.zero;
					mTaperParams.ghostParams.ghostGameObject = ghostGameObject;
					mTaperParams.ghostParams.ghostAnimator = ghostGameObject.GetComponentInChildren<Animator> ();
					mTaperParams.ghostParams.ghostScript = ghostGameObject.GetComponentInChildren<GhostScript> ();
					// timeCounter is reused for the next state, so the enter effect now runs for
					// GHOST_SHOW_EFFECT_TIME.
					mTaperParams.ghostParams.timeCounter = AppConfigurationScript.GHOST_SHOW_EFFECT_TIME;
					mTaperParams.ghostParams.ghostScript.StartEnterEffect ();

				}
			
			} else if (mTaperParams.ghostParams.isActive &&
			           mTaperParams.ghostParams.state == TaperGhostParamsVO.State.Creating) {
				mTaperParams.ghostParams.timeCounter -= Time.deltaTime;
				if (mTaperParams.ghostParams.timeCounter <= 0) {
					mTaperParams.ghostParams.state = TaperGhostParamsVO.State.Chasing;
					mTaperParams.ghostParams.ghostScript.ShowCharacter ();
					// The chase starts from the taper's current angle, which FixedUpdate updates
					// only for the Right movement.
					mTaperParams.ghostParams.currentAngle = angle;
					mTaperParams.ghostParams.timeCounter = mTaperParams.ghostParams.activeTime;
					if (mTaperParams.ghostParams.fireEnable) {
						// The first shot comes 1 second into the chase, and later shots use
						// fireInterval.
						mTaperParams.ghostParams.fireTimeCounter = 1.0f;
					}
					// The event carries this script, so listeners can read the ghost params and
					// the taper's angle.
					Singleton<EventManagerScript>.Instance.TriggerEvent (EventManagerScript.EVENT__GHOST_CREATED, this);
				}
			
			} else if (mTaperParams.ghostParams.isActive &&
			           mTaperParams.ghostParams.state == TaperGhostParamsVO.State.Chasing) {
				mTaperParams.ghostParams.timeCounter -= Time.deltaTime;
				if (mTaperParams.ghostParams.fireEnable) {
					mTaperParams.ghostParams.fireTimeCounter -= Time.deltaTime;
					if (mTaperParams.ghostParams.fireTimeCounter <= 0) {
						mTaperParams.ghostParams.fireTimeCounter = mTaperParams.ghostParams.fireInterval;
						Animator ghostAnimator = mTaperParams.ghostParams.ghostGameObject.GetComponentInChildren<Animator> ();
						ghostAnimator.Play ("CastSpell");
						Singleton<EventManagerScript>.Instance.TriggerEvent (EventManagerScript.EVENT__GHOST_FIRE_CREATED, this);
					}
				}
				// When activeTime runs out, the ghost is hidden and the counter is loaded with
				// GHOST_SHOW_EFFECT_TIME for the WaitingForVanish state.
				if (mTaperParams.ghostParams.timeCounter <= 0) {
					mTaperParams.ghostParams.state = TaperGhostParamsVO.State.WaitingForVanish; 
					mTaperParams.ghostParams.ghostScript.HideCharacter ();
					mTaperParams.ghostParams.timeCounter = AppConfigurationScript.GHOST_SHOW_EFFECT_TIME;
				}
			} 
			// FireSpitter state toggle switcher
			if (mTaperParams.fireSpitterParams.isActive &&
			    mTaperParams.fireSpitterParams.state == TaperFireSpitterParamsVO.State.Active) {
				// intervalTimeCounter starts at startDelay, set in setFireSpitterParams. The first
				// shot therefore comes after startDelay and each later one after interval.
				// Example: startDelay 0.5 and interval 2 fire at 0.5 s, 2.5 s and 4.5 s of Active
				// time.
				mTaperParams.fireSpitterParams.intervalTimeCounter -= Time.deltaTime;
				if (mTaperParams.fireSpitterParams.intervalTimeCounter <= 0) {
					// Send event
					Singleton<EventManagerScript>.Instance.TriggerEvent (EventManagerScript.EVENT__FIRE_SPITTER_FIRE, this);
					// Trigger animation
					Animator fireSpitterAnimator = mFireSpitterGameObject.GetComponent<Animator> ();
					// Playing from normalized time 0 restarts the animation even if the previous
					// shot is still playing.
					fireSpitterAnimator.Play ("FireSpitterAnimation", 0, 0f);
					// Reset counter
					mTaperParams.fireSpitterParams.intervalTimeCounter = mTaperParams.fireSpitterParams.interval;
				}
			}
			// Vanish State toggle switcher
			if (mTaperParams.vanishParams.isVanish) {
				// Shaking is started by OnCharacterEnter, which sets timeCounter to vanishTime.
				if (mTaperParams.vanishParams.vanishState == TaperVanishParamsVO.VanishState.Shaking) {
					// Shaking step
					mTaperParams.vanishParams.timeCounter -= Time.deltaTime;
					// Move down and some shaking effect
					float zRotation = UnityEngine.Random.Range (-2f, 2f);
					float xRotation = UnityEngine.Random.Range (-2f, 2f);
					// Each frame the floor sinks by heightLosePerTimeUnit * deltaTime and gets a
					// fresh random tilt of up to 2 degrees on X and Z. Its local X and Z position
					// is forced to 0. Over vanishTime it sinks one taperHeight in total.
					mTaperFloor.transform.localPosition = new Vector3 (0, mTaperFloor.transform.localPosition.y - 
					(mTaperParams.vanishParams.heightLosePerTimeUnit * Time.deltaTime), 0);
					mTaperFloor.transform.localEulerAngles = new Vector3 (xRotation, 0, zRotation);
					if (mTaperParams.vanishParams.timeCounter <= 0) {
						// If shaking time is over start falling and vanishing
						mTaperParams.vanishParams.timeCounter = 0;
						mTaperParams.vanishParams.vanishState = TaperVanishParamsVO.VanishState.Falling;
						Singleton<AudioManager>.Instance.playTaperVanishSound ();
						// Turning off the mesh collider at the start of Falling lets characters
						// drop through while the floor fades.
						mTaperParams.vanishParams.taperFloorMeshCollider.enabled = false;
					}
				} else if (mTaperParams.vanishParams.vanishState == TaperVanishParamsVO.VanishState.Falling) {
					// Falling step
					mTaperParams.vanishParams.timeCounter -= Time.deltaTime;
					// timeCounter was zeroed at the end of Shaking, so it now goes negative. The
					// floor's local Y follows it down at one unit per second.
					mTaperFloor.transform.localPosition = new Vector3 (0, mTaperParams.vanishParams.timeCounter, 0);
					bool isVanished = false;
					// Alpha falls by 4 per second (1 / 0.25), so a fully opaque material reaches 0
					// after 0.25 s. If any single material reaches 0, the whole floor is marked as
					// vanished.
					for (int i = 0; i < mTaperParams.vanishParams.taperFloorMeshRenderer.materials.Length; i++) {
						Color color = mTaperParams.vanishParams.taperFloorMeshRenderer.materials [i].color;
						color.a -= (mTaperParams.vanishParams.alphaToDecreasePerTime * Time.deltaTime);
						if (color.a <= 0) {
							color.a = 0;
							isVanished = true;
						}
						mTaperParams.vanishParams.taperFloorMeshRenderer.materials [i].color = color;
					}
					if (isVanished) {
						Debug.Log ("Taper vanish finished (Index = " + mTaperParams.moveParams.taperIndex + ")");
						mTaperParams.vanishParams.vanishState = TaperVanishParamsVO.VanishState.AfterVanish;
						// Once the state is AfterVanish, neither branch of this block runs again.
						mTaperParams.vanishParams.taperFloorMeshRenderer.enabled = false;
					}
				}
			}
			// Ball Enter Factory
			if (mTaperParams.ballEnterParams.isActive) {
				// On the first frame after activation, the -1 sentinel makes this block only draw
				// an interval. Afterwards, each time the counter passes the interval, a bad ball
				// event is sent with this taper's params and a new interval is drawn. Example: min
				// 2, max 4 and a draw of 3 send the first ball about 3 s after activation.
				if (mNextBadBallCreationTime == -1 || mBadBallCreationTimeCounter > mNextBadBallCreationTime) {
					if (mNextBadBallCreationTime != -1) {
						Singleton<EventManagerScript>.Instance.TriggerEvent (EventManagerScript.EVENT__CREATE_BAD_BALL, mTaperParams);
					}
					mNextBadBallCreationTime = UnityEngine.Random.Range (mTaperParams.ballEnterParams.creationIntervalMin, mTaperParams.ballEnterParams.creationIntervalMax);
					mBadBallCreationTimeCounter = 0;
				}
				mBadBallCreationTimeCounter += Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Moves the floor on the physics step while moveParams.state is Active, so Time.deltaTime here
	/// is the fixed step. Any other state, such as waiting for a trigger, freezes the floor where
	/// it is. For the vertical types the floor's local Y is height plus an offset: each step
	/// removes height, moves and clamps the offset, then adds height back.
	/// </summary>
	void FixedUpdate ()
	{
		// Move the floor only if we need to move it.
		if (Singleton<GameManager>.Instance.gameState == GameManager.GameState.GameRunning && 
		    mTaperParams.moveParams.state == TaperMoveParamsVO.State.Active) {
			// Each movement type has its own branch. None matches no branch, which is how a
			// delayed start keeps the floor still.
			if (mTaperParams.moveParams.movementType.Equals (TaperUtils.MovementType.UpAndDown)) {
				//Vertical movement calculation for up and down movementType
				float newPosition;
				if (mTaperParams.moveParams.mMoveDirection.Equals (TaperUtils.MoveDirection.Up)) {
					// The offset moves at half of mVerticalMovementHeightPerSec. Example:
					// floorHeight 1, moveTimeSec 2 and movementLength 1 give a speed of 1, so the
					// offset moves 0.5 per second between -0.5 and 0.5, one full sweep every 2 s.
					// A larger movementLength widens the range and raises the speed alike, so the
					// sweep still takes moveTimeSec.
					newPosition = mTaperFloor.transform.localPosition.y - mTaperParams.height + (Time.deltaTime * mVerticalMovementHeightPerSec) * 0.5f;
					if (newPosition >= mHalfFloorHeight * mTaperParams.moveParams.movementLength) {
						newPosition = mHalfFloorHeight * mTaperParams.moveParams.movementLength;
						mTaperParams.moveParams.mMoveDirection = TaperUtils.MoveDirection.Down;
					}
				} else {
					newPosition = mTaperFloor.transform.localPosition.y - mTaperParams.height - (Time.deltaTime * mVerticalMovementHeightPerSec) * 0.5f;
					if (newPosition < -(mHalfFloorHeight * mTaperParams.moveParams.movementLength)) {
						newPosition = -(mHalfFloorHeight * mTaperParams.moveParams.movementLength);
						mTaperParams.moveParams.mMoveDirection = TaperUtils.MoveDirection.Up;
					}
				}
				mTaperFloor.transform.localPosition = new Vector3 (mTaperFloor.transform.localPosition.x, newPosition + mTaperParams.height, mTaperFloor.transform.localPosition.z);
			} else if (mTaperParams.moveParams.movementType.Equals (TaperUtils.MovementType.Up)) {
				//Vertical movement calculation for up only movementType			
				float newPosition;
				if (mTaperParams.moveParams.mMoveDirection.Equals (TaperUtils.MoveDirection.Up)) {
					// Up only travels between the rest offset 0 and +half floor height *
					// movementLength, so each one-way trip takes half of moveTimeSec.
					newPosition = mTaperFloor.transform.localPosition.y - mTaperParams.height + (Time.deltaTime * mVerticalMovementHeightPerSec) * 0.5f;
					if (newPosition >= mHalfFloorHeight * mTaperParams.moveParams.movementLength) {
						newPosition = mHalfFloorHeight * mTaperParams.moveParams.movementLength;
						mTaperParams.moveParams.mMoveDirection = TaperUtils.MoveDirection.Down;
					}
				} else {
					newPosition = mTaperFloor.transform.localPosition.y - mTaperParams.height - (Time.deltaTime * mVerticalMovementHeightPerSec) * 0.5f;
					if (newPosition < 0) {
						newPosition = 0;
						mTaperParams.moveParams.mMoveDirection = TaperUtils.MoveDirection.Up;
					}
				}
				mTaperFloor.transform.localPosition = new Vector3 (mTaperFloor.transform.localPosition.x, newPosition + mTaperParams.height, mTaperFloor.transform.localPosition.z);
			} else if (mTaperParams.moveParams.movementType.Equals (TaperUtils.MovementType.Down)) {
				//Vertical movement calculation for down only movementType		
				float newPosition;
				// Down mirrors Up: the offset travels between -half floor height * movementLength
				// and 0.
				if (mTaperParams.moveParams.mMoveDirection.Equals (TaperUtils.MoveDirection.Up)) {
					newPosition = mTaperFloor.transform.localPosition.y - mTaperParams.height + (Time.deltaTime * mVerticalMovementHeightPerSec) * 0.5f;
					if (newPosition >= 0) {
						newPosition = 0;
						mTaperParams.moveParams.mMoveDirection = TaperUtils.MoveDirection.Down;
					}
				} else {
					newPosition = mTaperFloor.transform.localPosition.y - mTaperParams.height - (Time.deltaTime * mVerticalMovementHeightPerSec) * 0.5f;
					if (newPosition < -(mHalfFloorHeight * mTaperParams.moveParams.movementLength)) {
						newPosition = -(mHalfFloorHeight * mTaperParams.moveParams.movementLength);
						mTaperParams.moveParams.mMoveDirection = TaperUtils.MoveDirection.Up;
					}
				}
				mTaperFloor.transform.localPosition = new Vector3 (mTaperFloor.transform.localPosition.x, newPosition + mTaperParams.height, mTaperFloor.transform.localPosition.z);
				// Vertical movement calculation for In and out movementType. only apply for taper floor
			} else if (mTaperParams.moveParams.movementType.Equals (TaperUtils.MovementType.In)) {
				// Calculate easing values
				float newPosition = 0;
				// The In movement cycles through In, WaitIn, Out and WaitOut, then back to In,
				// restarting timeCounter at each change. It moves the floor along local X rather
				// than Y.
				if (mTaperParams.moveParams.mMoveDirection.Equals (TaperUtils.MoveDirection.In)) {
					// Easing in transition
					mTaperParams.moveParams.timeCounter += Time.deltaTime;
					float transitionPercent = mTaperParams.moveParams.timeCounter / mTaperParams.moveParams.moveTimeSec;
					float transitionCalculatedPercent = Transitions.transitionEaseOut (transitionPercent);
					// transitionPercent runs from 0 to 1 over moveTimeSec, and the eased value
					// scales TAPER_IN_POSITION. At the end the exact -0.35 is set, so the wait
					// starts from the full-in position.
					newPosition = (transitionCalculatedPercent) * TAPER_IN_POSITION;
					// Easing in transition end
					if (mTaperParams.moveParams.timeCounter >= mTaperParams.moveParams.moveTimeSec) {
						newPosition = TAPER_IN_POSITION;
						mTaperParams.moveParams.timeCounter = 0;
						mTaperParams.moveParams.mMoveDirection = TaperUtils.MoveDirection.WaitIn;
					}
				
				} else if (mTaperParams.moveParams.mMoveDirection.Equals (TaperUtils.MoveDirection.WaitIn)) {
					newPosition = TAPER_IN_POSITION;
					mTaperParams.moveParams.timeCounter += Time.deltaTime;
					if (mTaperParams.moveParams.timeCounter >= mTaperParams.moveParams.waitInTime) {
						mTaperParams.moveParams.timeCounter = 0;
						mTaperParams.moveParams.mMoveDirection = TaperUtils.MoveDirection.Out;
					}
				} else if (mTaperParams.moveParams.mMoveDirection.Equals (TaperUtils.MoveDirection.Out)) {
					// Easing out transition
					mTaperParams.moveParams.timeCounter += Time.deltaTime;
					// The Out phase feeds the same easing with 1 minus the progress. The floor
					// returns from -0.35 to 0 over moveTimeSec and ends at exactly 0.
					float transitionPercent = 1 - mTaperParams.moveParams.timeCounter / mTaperParams.moveParams.moveTimeSec;
					float transitionCalculatedPercent = Transitions.transitionEaseOut (transitionPercent);
					newPosition = (transitionCalculatedPercent) * TAPER_IN_POSITION;
					// Easing out transition end
					if (mTaperParams.moveParams.timeCounter >= mTaperParams.moveParams.moveTimeSec) {
						newPosition = 0.0f;
						mTaperParams.moveParams.timeCounter = 0;
						mTaperParams.moveParams.mMoveDirection = TaperUtils.MoveDirection.WaitOut;
					}
				
				} else if (mTaperParams.moveParams.mMoveDirection.Equals (TaperUtils.MoveDirection.WaitOut)) {
					newPosition = 0.0f;
					mTaperParams.moveParams.timeCounter += Time.deltaTime;
					if (mTaperParams.moveParams.timeCounter >= mTaperParams.moveParams.waitOutTime) {
						mTaperParams.moveParams.timeCounter = 0;
						mTaperParams.moveParams.mMoveDirection = TaperUtils.MoveDirection.In;
					}
				}
				//We move this taper floor to left and apply scale to match the taper and the empty hole
				mTaperFloor.transform.localPosition = new Vector3 (newPosition, mTaperFloor.transform.localPosition.y,
					mTaperFloor.transform.localPosition.z);
				// Scaling X and Z by 1 + newPosition shrinks the floor as it slides in, from 1 at
				// rest to 0.65 at full in.
				mTmpScaleVector.x = 1 + newPosition;
				mTmpScaleVector.y = 1;
				mTmpScaleVector.z = 1 + newPosition;
				mTaperFloor.transform.localScale = mTmpScaleVector;		
			} else if (mTaperParams.moveParams.movementType.Equals (TaperUtils.MovementType.Right)) {
				/**
				 * 
				 * Please notice that this is a movement of the hole taper.
				 * 
				 */
				//Horizontal movement calculation for right and left movementType
				int taperIndexInFloor = mTaperParams.moveParams.taperIndex % Singleton<GameManager>.Instance.currentLevelData.taperPerFloor;
				// turnFraction is the taper's slot around the floor as a fraction of a turn,
				// totalAngle is its starting angle, and taperAngle is the angle of one slot.
				// Example: taperPerFloor 8 and taperIndex 10 give slot 2, turnFraction 0.25,
				// totalAngle -π/2 and taperAngle π/4.
				float turnFraction = (float)(taperIndexInFloor % Singleton<GameManager>.Instance.currentLevelData.taperPerFloor) / Singleton<GameManager>.Instance.currentLevelData.taperPerFloor;
				// Calculate the angle of a taper width in the current level
				float taperAngle = 2 * Mathf.PI / Singleton<GameManager>.Instance.currentLevelData.taperPerFloor;
				float totalAngle = -turnFraction * Mathf.PI * 2;

				//Calculate the new angle depending of the current movement direction
				float posCounter = 0f;
				if (mTaperParams.moveParams.mMoveDirection.Equals (TaperUtils.MoveDirection.Right)) {
					// sideMovementCounter counts progress in full turns and is shared by both
					// directions, so reversing retraces exactly the same path.
					sideMovementCounter += Time.deltaTime * mHorizontalMovementHeightPerSec / 10;
					// posCounter converts turns to radians. C#'s % keeps the sign of the dividend,
					// so a negative angle stays negative after wrapping.
					posCounter = sideMovementCounter * Mathf.PI * 2;
					angle = totalAngle - (posCounter);
					angle = angle % (Mathf.PI * 2);
					// Past movementLength segment widths the angle is clamped and the direction
					// reverses. sideMovementCounter is not clamped, so the overshoot from that frame
					// is walked back first.
					if (posCounter > (taperAngle * mTaperParams.moveParams.movementLength)) {
						// If we reach the max angle allowed, start going backwards
						angle = totalAngle - (taperAngle * mTaperParams.moveParams.movementLength);
						mTaperParams.moveParams.mMoveDirection = TaperUtils.MoveDirection.Left;
					}
				} else {
					sideMovementCounter -= Time.deltaTime * mHorizontalMovementHeightPerSec / 10;
					posCounter = sideMovementCounter * Mathf.PI * 2;
					angle = totalAngle - (posCounter);
					angle = angle % (Mathf.PI * 2);
					// At the left end the angle snaps back to the slot's starting angle.
					// posCounter keeps its value, which may be slightly negative, and that value
					// is used for this frame's height.
					if (posCounter <= 0) {
						// If we reach origin, start moving again
						angle = totalAngle;
						mTaperParams.moveParams.mMoveDirection = TaperUtils.MoveDirection.Right;
					}
				}
			
				// Calculate new position depending on the angle
				float xPos = Mathf.Sin (angle) * Singleton<GameManager>.Instance.currentLevelData.tapersRadius;
				float zPos = Mathf.Cos (angle) * Singleton<GameManager>.Instance.currentLevelData.tapersRadius;
				// Calculate height from angle
				float difference = posCounter / taperAngle * Singleton<GameManager>.Instance.currentLevelData.floorsHeightDifference;
				Vector3 newPosition = new Vector3 (
					                      xPos,
					                      mTaperParams.moveParams.originalFloorHeight + difference + mTaperParams.height + towerGameObject.transform.localPosition.y,
					                      zPos);
				// Set new values
				mTaperFloor.transform.position = newPosition;
				// The yaw is the angle converted to degrees minus 90, so the floor's rotation
				// turns along with its position on the circle.
				mTaperFloor.transform.eulerAngles = new Vector3 (0, (angle * 180 / Mathf.PI) - 90, 0);
			}
		}
	}

	/// <summary>
	/// Must be called before setTaperParams. setMovementType and the other setters use mTaperFloor,
	/// and setBallExit enables or disables the collider given here.
	/// </summary>
	public void setTaperFloorObject (GameObject taperFloor, Collider collider)
	{
		mTaperFloor = taperFloor;
		mCollider = collider;
	}

	/// <summary>
	/// Hides the floor object rather than destroying it, so a later call can show it again. Without
	/// a floor object nothing changes, not even isMissing.
	/// </summary>
	public void setMissing (bool isMissing)
	{
		if (mTaperFloor != null) {
			mTaperFloor.SetActive (!isMissing);
			mTaperParams.isMissing = isMissing;
		}
	}

	/// <summary>
	/// Any previous item is destroyed first, judged by the stored item type, so two calls do not
	/// leave two items. An item that was already collected is not rebuilt, but its params are still
	/// stored.
	/// </summary>
	public void setItemParams (TaperItemParamsVO itemParams)
	{
		if (!mTaperParams.itemParams.itemType.Equals (TaperItemParamsVO.ItemType.None)) {
			Destroy (mItemGameObject);
			mItemGameObject = null;
		}
		if (!itemParams.itemType.Equals (TaperItemParamsVO.ItemType.None) && !itemParams.isCollected) {
			GameObject itemGameObject = null;
			// An item type with no case here loads nothing, so no object is created.
			switch (itemParams.itemType) {
			case TaperItemParamsVO.ItemType.Coin:
				itemGameObject = (GameObject)Resources.Load ("Coin");
				break;
			case TaperItemParamsVO.ItemType.Protection:
				itemGameObject = (GameObject)Resources.Load ("Shield Metal");
				break;
			case TaperItemParamsVO.ItemType.Wall:
				itemGameObject = (GameObject)Resources.Load ("Wall");
				break;
			case TaperItemParamsVO.ItemType.Flag:
				itemGameObject = (GameObject)Resources.Load ("WavingFlag");
				break;
			case TaperItemParamsVO.ItemType.Bomb:
				itemGameObject = (GameObject)Resources.Load ("Bomb");
				break;
			case TaperItemParamsVO.ItemType.CheckPoint:
				itemGameObject = (GameObject)Resources.Load ("CheckPoint");
				break;
			case TaperItemParamsVO.ItemType.ResizeBig:
				itemGameObject = (GameObject)Resources.Load ("ResizeBig");
				break;
			case TaperItemParamsVO.ItemType.ResizeSmall:
				itemGameObject = (GameObject)Resources.Load ("ResizeSmall");
				break;
			case TaperItemParamsVO.ItemType.Timer:				
				itemGameObject = (GameObject)Resources.Load ("TimerItem");
				break;
			}
			if (itemGameObject != null) {
				mItemGameObject = Instantiate (itemGameObject);
				mItemGameObject.transform.parent = gameObject.transform;
				// The wall gets its own rotation and a small X offset, and the bomb is shrunk to a
				// quarter of its size. Every item sits at floorHeight times itemHeight.
				if (itemParams.itemType.Equals (TaperItemParamsVO.ItemType.Wall)) {
					mItemGameObject.transform.localEulerAngles = new Vector3 (270, 90, 0);
					mItemGameObject.transform.localPosition = new Vector3 (-0.022f, Singleton<GameManager>.Instance.currentLevelData.floorHeight * itemParams.itemHeight, 0);
				} else if (itemParams.itemType.Equals (TaperItemParamsVO.ItemType.Bomb)) {
					mItemGameObject.transform.localScale = new Vector3 (0.25f, 0.25f, 0.25f);
					mItemGameObject.transform.localPosition = new Vector3 (0, Singleton<GameManager>.Instance.currentLevelData.floorHeight * itemParams.itemHeight, 0);
				} else {
					mItemGameObject.transform.localPosition = new Vector3 (0, Singleton<GameManager>.Instance.currentLevelData.floorHeight * itemParams.itemHeight, 0);
				}
			}
		}
		// mTaperParams keeps the object returned by ObjectCopier.Clone, not the caller's object.
		mTaperParams.itemParams = ObjectCopier.Clone (itemParams);
	}

	/// <summary>
	/// Applies a whole params object. The setters run first because several of them compare against
	/// or reset from the current mTaperParams, such as the previous item, element and move params.
	/// Only after that does mTaperParams refer to pTaperParams itself.
	/// </summary>
	public void setTaperParams (TaperParamsVO pTaperParams)
	{
		//Move
		setMovementType (pTaperParams.moveParams, true);
		// With a start delay, the passed object's movementType is also set to None, because that
		// object becomes mTaperParams at the end. StartMovementDelayed later restores the real
		// type through mTaperParams.
		if (pTaperParams.moveParams.startMoveTime > 0) {
			//If we need to delay the start we temporary disable movement
			pTaperParams.moveParams.movementType = TaperUtils.MovementType.None;
		}
		//Element
		setElement (pTaperParams.elementParams);
		//Missing      
		setMissing (pTaperParams.isMissing);
		//Item
		setItemParams (pTaperParams.itemParams);
		//Log
		setLog (pTaperParams.logParams);
		//Trigger
		setTriggerParams (pTaperParams.triggerParams);
		//height
		setTaperHeight (pTaperParams.height);
		//Vanish
		setVanishParams (pTaperParams.vanishParams);
		// FireSpitter
		setFireSpitterParams (pTaperParams.fireSpitterParams);
		// Ghost
		setGhostParams (pTaperParams.ghostParams);
		// Ball
		setBallParams (pTaperParams.ballEnterParams);
		// Jumper
		setJumperParams (pTaperParams.jumperParams);
		// FastForward
		setFastForwardParams (pTaperParams.fastForwardParams);
		// isBallExit
		setBallExit (pTaperParams.isBallExit);
		//We're done!
		mTaperParams = pTaperParams;
	}

	/// <summary>
	/// Prepares the floor for a movement type. It sets the initial state, undoes any previous
	/// movement, precomputes speeds and the starting direction, and stores a clone in mTaperParams.
	/// When asked, it also delays the start.
	/// </summary>
	private void setMovementType (TaperMoveParamsVO pTaperMoveParams, bool useDelayedMovementIfNeeded = false)
	{
		// With no trigger (index 0) the movement is Active at once. With a trigger it begins in
		// triggerInitialState, and ActivateTrigger toggles it from there.
		if (pTaperMoveParams.triggerIndex == 0) {
			pTaperMoveParams.state = TaperMoveParamsVO.State.Active;
		} else {
			pTaperMoveParams.state = pTaperMoveParams.triggerInitialState;
		}

		//If the taper is already moved we reset its position;
		if (mTaperParams.moveParams != null) {
			// Restoring the original position, rotation and unit scale undoes whatever FixedUpdate
			// did, and the extra inner floor of an In movement is destroyed.
			if (!mTaperParams.moveParams.movementType.Equals (TaperUtils.MovementType.None)) {
				this.mTaperFloor.transform.localPosition = this.mTaperFloorOriginalPosition;
				this.mTaperFloor.transform.localEulerAngles = this.mTaperFloorOriginalRotation;
				this.mTaperFloor.transform.localScale = Vector3.one;
				if (mTaperFloorForInOutTaper != null) {
					Destroy (mTaperFloorForInOutTaper);
					mTaperFloorForInOutTaper = null;
				}
			}
		} else {
			//We're setting up the original taper floor position for the first time	
			this.mTaperFloorOriginalPosition = this.mTaperFloor.transform.localPosition;
			this.mTaperFloorOriginalRotation = this.mTaperFloor.transform.localEulerAngles;
		}
		//Movement Calculation depending of the movementType
		if (!pTaperMoveParams.movementType.Equals (TaperUtils.MovementType.None)) {
			switch (pTaperMoveParams.movementType) {
			case TaperUtils.MovementType.UpAndDown:
			case TaperUtils.MovementType.Up:
				mHalfFloorHeight = 0.5f * Singleton<GameManager>.Instance.currentLevelData.floorHeight;
				// Example: floorHeight 1.2, moveTimeSec 3 and movementLength 1 give 0.8 units per
				// second. FixedUpdate halves this to 0.4, covering 1.2 units in 3 s.
				mVerticalMovementHeightPerSec = ((Singleton<GameManager>.Instance.currentLevelData.floorHeight * 2) / pTaperMoveParams.moveTimeSec) * pTaperMoveParams.movementLength;
				pTaperMoveParams.mMoveDirection = TaperUtils.MoveDirection.Up;
				break;
			case TaperUtils.MovementType.Down:
				mHalfFloorHeight = 0.5f * Singleton<GameManager>.Instance.currentLevelData.floorHeight;
				mVerticalMovementHeightPerSec = ((Singleton<GameManager>.Instance.currentLevelData.floorHeight * 2) / pTaperMoveParams.moveTimeSec) * pTaperMoveParams.movementLength;
				pTaperMoveParams.mMoveDirection = TaperUtils.MoveDirection.Down;
				break;
			case TaperUtils.MovementType.In:
				//Starting position and direction
				pTaperMoveParams.timeCounter = 0;
				pTaperMoveParams.mMoveDirection = TaperUtils.MoveDirection.In;
				//Taper inner part
				mTaperFloorForInOutTaper = Instantiate (mTaperFloor);
				mTaperFloorForInOutTaper.transform.parent = mTaperFloor.transform.parent;
				mTaperFloorForInOutTaper.transform.position = mTaperFloor.transform.position;
				mTaperFloorForInOutTaper.transform.eulerAngles = mTaperFloor.transform.eulerAngles;
				mTaperFloorForInOutTaper.transform.localPosition = new Vector3 (
					TAPER_IN_POSITION - 0.005f,
					mTaperFloorForInOutTaper.transform.localPosition.y + mTaperParams.height,
					mTaperFloorForInOutTaper.transform.localPosition.z);
				mTaperFloorForInOutTaper.transform.localScale = new Vector3 (
					1f + TAPER_IN_POSITION,
					(mTaperFloorForInOutTaper.transform.localScale.y * 1.4f),
					(1f + TAPER_IN_POSITION) * 1.2f);
				MeshRenderer taperMeshRenderer = (MeshRenderer)mTaperFloorForInOutTaper.GetComponent<Renderer> ();
				Material taperMaterial = (Material)Resources.Load ("Tower/TaperInOutMat", typeof(Material));
				taperMeshRenderer.sharedMaterials = new Material[] {taperMaterial, taperMaterial, taperMaterial, taperMaterial, taperMaterial, taperMaterial};
				break;
			case TaperUtils.MovementType.Right:
				// Example: tapperWidthLongSide 1, moveTimeSec 2 and movementLength 1 give 0.5,
				// which FixedUpdate turns into 0.05 turns per second.
				mHorizontalMovementHeightPerSec = Singleton<GameManager>.Instance.currentLevelData.tapperWidthLongSide / pTaperMoveParams.moveTimeSec * pTaperMoveParams.movementLength;
				pTaperMoveParams.mMoveDirection = TaperUtils.MoveDirection.Right;
				break;
			}

		}
		// The delay below changes mTaperParams.moveParams, the object returned by
		// ObjectCopier.Clone.
		mTaperParams.moveParams = ObjectCopier.Clone (pTaperMoveParams);
		//Delayed start of the movement
		if (pTaperMoveParams.startMoveTime > 0 && useDelayedMovementIfNeeded) {
			//If we need to delay the start we temporary disable movement
			mTaperParams.moveParams.movementType = TaperUtils.MovementType.None;
			//If we need to delay the start we set it and continue to start movement
			StartCoroutine (StartMovementDelayed (pTaperMoveParams.movementType));
		}
	}

	/// <summary>
	/// Restores the movement type after startMoveTime seconds. It reads mTaperParams when it
	/// resumes, so after setTaperParams it writes into the params object that was passed there.
	/// </summary>
	IEnumerator StartMovementDelayed (TaperUtils.MovementType movementType)
	{
		yield return new WaitForSeconds (mTaperParams.moveParams.startMoveTime);
		mTaperParams.moveParams.movementType = movementType;
	}

	/// <summary>
	/// Rebuilds the trigger child. A one-shot trigger uses TriggerElement1 centred on the taper,
	/// and a repeatable one uses TriggerElement2 offset by -taperDepth/2 on X. Only the listed
	/// trigger fields are copied into mTaperParams.
	/// </summary>
	private void setTriggerParams (TaperTriggerParamsVO taperTriggerParams)
	{
		if (taperTriggerParams.isActive) {
			if (mTriggerGameObject != null) {
				Destroy (mTriggerGameObject);
				mTriggerGameObject = null;
			}
			GameObject triggerGameObject = null;
			if (taperTriggerParams.triggerOnce) {
				triggerGameObject = (GameObject)Resources.Load ("TriggerElement1");
			} else {
				triggerGameObject = (GameObject)Resources.Load ("TriggerElement2");
			}

			mTriggerGameObject = Instantiate (triggerGameObject);
			mTriggerGameObject.transform.SetParent (gameObject.transform, false);
			mTriggerGameObject.transform.localPosition = new Vector3 (taperTriggerParams.triggerOnce ? 0 : -Singleton<GameManager>.Instance.currentLevelData.taperDepth / 2, taperTriggerParams.triggerHeight, 0);
			//If initially we turn the trigger on, we need to play its trigger on animation in the last frame
			if (taperTriggerParams.initiallyOn) {
				Animator triggerAnimator = mTriggerGameObject.GetComponent<Animator> ();
				// Playing at normalized time 1 jumps straight to the last frame, so an
				// initially-on trigger shows as on without animating.
				triggerAnimator.Play ("Trigger2AnimationOn", 0, 1f);
			}
		} else {
			Destroy (mTriggerGameObject);
			mTriggerGameObject = null;
		}
		mTaperParams.triggerParams.isActive = taperTriggerParams.isActive;
		mTaperParams.triggerParams.triggerOnce = taperTriggerParams.triggerOnce;
		mTaperParams.triggerParams.triggerHeight = taperTriggerParams.triggerHeight;
		mTaperParams.triggerParams.triggerIndex = taperTriggerParams.triggerIndex;
		mTaperParams.triggerParams.initiallyOn = taperTriggerParams.initiallyOn;
	}

	private void setLog (TaperLogParamsVO taperLogParams)
	{
		// This starts Active only when a trigger is linked and its initial state is Active. With
		// triggerIndex zero it stays WaitingForTrigger, and the check below still sets it moving.
		taperLogParams.state = taperLogParams.triggerIndex != 0 && taperLogParams.triggerInitialState == TaperLogParamsVO.State.Active ? TaperLogParamsVO.State.Active : TaperLogParamsVO.State.WaitingForTrigger;
		// Any previous log is destroyed before a new LogElement is made. Its LogMovement component
		// is kept so ActivateTrigger can start and stop it.
		if (taperLogParams.isActive) {
			if (mLogGameObject != null) {
				Destroy (mLogGameObject);
				mLogGameObject = null;
			}
			GameObject logGameObject = (GameObject)Resources.Load ("LogElement");
			mLogGameObject = Instantiate (logGameObject);
			mLogMovementScript = mLogGameObject.GetComponent<LogMovement> ();
			mLogGameObject.transform.parent = gameObject.transform;
			mLogGameObject.transform.localEulerAngles = new Vector3 (0, 90, 0);
			//Calculate log ring bounds just once (all of them has the same size)
			if (Vector3.zero == logRingBounds) {
				Renderer[] rendererList = mLogGameObject.GetComponentsInChildren<Renderer> ();
				for (int i = 0; i < rendererList.Length; i++) {
					if (rendererList [i].name.Equals ("log ring")) {
						logRingBounds = rendererList [i].bounds.size;
						break;
					}
				}
			}
			// The log is offset by half the ring's depth on X. Its centre sits half the ring's
			// height above taperHeight plus the configured height.
			mLogGameObject.transform.localPosition = new Vector3 (-logRingBounds.z / 2, logRingBounds.y / 2 + Singleton<GameManager>.Instance.currentLevelData.taperHeight + taperLogParams.height, 0);
			mLogGameObject.transform.localScale = Vector3.one;
			if (taperLogParams.state == TaperLogParamsVO.State.Active || taperLogParams.triggerIndex == 0) {
				mLogMovementScript.setMoving (true, taperLogParams.startMoveTime);
			}
		} else {
			Destroy (mLogGameObject);
			mLogGameObject = null;
		}
		mTaperParams.logParams.isActive = taperLogParams.isActive;
		mTaperParams.logParams.startMoveTime = taperLogParams.startMoveTime;
		mTaperParams.logParams.height = taperLogParams.height;
		mTaperParams.logParams.triggerIndex = taperLogParams.triggerIndex;
		mTaperParams.logParams.triggerInitialState = taperLogParams.triggerInitialState;
	}

	/// <summary>
	/// Sets the floor's local Y, which is also the base that the vertical movements add their
	/// offset to.
	/// </summary>
	private void setTaperHeight (float taperHeight)
	{
		mTaperFloor.transform.localPosition = new Vector3 (mTaperFloor.transform.localPosition.x, taperHeight, mTaperFloor.transform.localPosition.z);
		mTaperParams.height = taperHeight;
		if (mTaperFloorForInOutTaper != null) {
			mTaperFloorForInOutTaper.transform.localPosition = new Vector3 (
				TAPER_IN_POSITION - 0.005f,
				mTaperFloorForInOutTaper.transform.localPosition.y + mTaperParams.height,
				mTaperFloorForInOutTaper.transform.localPosition.z);
		}
	}

	/// <summary>
	/// Only isVanish and vanishTime are copied. The counters and renderer references are filled in
	/// by OnCharacterEnter or MarkTaperAsVanished.
	/// </summary>
	private void setVanishParams (TaperVanishParamsVO vanishParams)
	{
		mTaperParams.vanishParams.isVanish = vanishParams.isVanish;
		mTaperParams.vanishParams.vanishTime = vanishParams.vanishTime;
	}

	/// <summary>
	/// Trigger index 0 means Active from the start. Otherwise the state is triggerInitialState, and
	/// it is set on the argument object.
	/// </summary>
	private void setFireSpitterParams (TaperFireSpitterParamsVO fireSpitterParams)
	{
		if (fireSpitterParams.triggerIndex == 0) {
			fireSpitterParams.state = TaperFireSpitterParamsVO.State.Active;
		} else {
			fireSpitterParams.state = fireSpitterParams.triggerInitialState;
		}
		// Active
		if (fireSpitterParams.isActive) {
			if (mFireSpitterGameObject != null) {
				Destroy (mFireSpitterGameObject);
				mFireSpitterGameObject = null;
			}
			GameObject fireSpitterGameObject = (GameObject)Resources.Load ("FireSpitter");
			mFireSpitterGameObject = Instantiate (fireSpitterGameObject);
			mFireSpitterGameObject.transform.SetParent (gameObject.transform, false);
			// direction
			float rotation = 0f;
			// The direction becomes the X Euler angle: Right 270, Left 90, Top 0, Bottom 180. Y
			// and Z are fixed at 180 and 90.
			switch (fireSpitterParams.direction) {
			case TaperFireSpitterParamsVO.Direction.Right:
				rotation = 270f;
				break;
			case TaperFireSpitterParamsVO.Direction.Left:
				rotation = 90f;
				break;
			case TaperFireSpitterParamsVO.Direction.Top:
				rotation = 0f;
				break;
			case TaperFireSpitterParamsVO.Direction.Bottom:
				rotation = 180f;
				break;
			}
			// The spitter is placed 0.05 beyond -taperDepth/2 on X, at floorHeight * height.
			mFireSpitterGameObject.transform.localEulerAngles = new Vector3 (
				rotation, 180, 90);
			//height
			mFireSpitterGameObject.transform.localPosition = new Vector3 (-(Singleton<GameManager>.Instance.currentLevelData.taperDepth) / 2 - 0.05f,
				Singleton<GameManager>.Instance.currentLevelData.floorHeight * fireSpitterParams.height, 0);
		} else {
			Destroy (mFireSpitterGameObject);
			mFireSpitterGameObject = null;
		}
		mTaperParams.fireSpitterParams.isActive = fireSpitterParams.isActive;
		mTaperParams.fireSpitterParams.direction = fireSpitterParams.direction;
		mTaperParams.fireSpitterParams.interval = fireSpitterParams.interval;
		mTaperParams.fireSpitterParams.speed = fireSpitterParams.speed;
		mTaperParams.fireSpitterParams.duration = fireSpitterParams.duration;
		mTaperParams.fireSpitterParams.height = fireSpitterParams.height;
		mTaperParams.fireSpitterParams.triggerIndex = fireSpitterParams.triggerIndex;
		mTaperParams.fireSpitterParams.triggerInitialState = fireSpitterParams.triggerInitialState;
		mTaperParams.fireSpitterParams.startDelay = fireSpitterParams.startDelay;
		// Loading the counter with startDelay makes Update wait that long before the first shot.
		mTaperParams.fireSpitterParams.intervalTimeCounter = mTaperParams.fireSpitterParams.startDelay;
	}

	/// <summary>
	/// Copies the ghost settings only. State, counters and ghost objects are left as they are, and
	/// OnCharacterEnter starts the cycle from BeforeCreation.
	/// </summary>
	private void setGhostParams (TaperGhostParamsVO ghostParams)
	{
		mTaperParams.ghostParams.isActive = ghostParams.isActive;
		mTaperParams.ghostParams.speed = ghostParams.speed;
		mTaperParams.ghostParams.creationTime = ghostParams.creationTime;
		mTaperParams.ghostParams.activeTime = ghostParams.activeTime;
		mTaperParams.ghostParams.faceRight = ghostParams.faceRight;
		mTaperParams.ghostParams.fireEnable = ghostParams.fireEnable;
		mTaperParams.ghostParams.fireInterval = ghostParams.fireInterval;
		mTaperParams.ghostParams.fireSpeed = ghostParams.fireSpeed;
		mTaperParams.ghostParams.fireDuration = ghostParams.fireDuration;
	}

	private void setBallParams (TaperBallEnteryParamsVO ballParams)
	{
		mTaperParams.ballEnterParams.isActive = ballParams.isActive;
		mTaperParams.ballEnterParams.creationIntervalMin = ballParams.creationIntervalMin;
		mTaperParams.ballEnterParams.creationIntervalMax = ballParams.creationIntervalMax;
		mTaperParams.ballEnterParams.speed = ballParams.speed;
		mTaperParams.ballEnterParams.height = ballParams.height;
		// Reactivating restores the -1 sentinel, so Update draws a fresh interval before the first
		// ball.
		if (ballParams.isActive) {
			// Reinit to initial values
			mNextBadBallCreationTime = -1;
		}
	}

	/// <summary>
	/// The jumper is created once and parented to the floor, so it follows any floor movement. It
	/// sits at taperHeight / 2 + 0.05 and is tilted by -taperAngle on Z. Turning the feature off
	/// destroys it.
	/// </summary>
	private void setJumperParams (TaperJumperParamsVO jumperParams)
	{
		if (jumperParams.isActive) {
			if (mJumperGameObject == null) {
				GameObject jumperPrefab = (GameObject)Resources.Load ("Jumper");
				mJumperGameObject = Instantiate (jumperPrefab);
				mJumperGameObject.transform.SetParent (mTaperFloor.transform, false);
				// Set height
				mJumperGameObject.transform.localPosition = new Vector3 (0f, Singleton<GameManager>.Instance.currentLevelData.taperHeight / 2 + 0.05f, 0);
				mJumperGameObject.transform.localEulerAngles = new Vector3 (0, 90f, -Singleton<GameManager>.Instance.currentLevelData.taperAngle);
			}
			// Set jump strength
			mTaperParams.jumperParams.jumpStreangh = jumperParams.jumpStreangh;
		} else {
			Destroy (mJumperGameObject);
			mJumperGameObject = null;
		}
		mTaperParams.jumperParams.isActive = jumperParams.isActive;
	}

	/// <summary>
	/// Built like the jumper: one FastForwardArrows child on the floor, turned by taperAngle about
	/// the down axis. Duration and speed are updated on every call, even when the child already
	/// exists.
	/// </summary>
	private void setFastForwardParams (TaperFastForwardParamsVO fastForwardParams)
	{
		if (fastForwardParams.isActive) {
			if (mFastForwardGameObject == null) {
				GameObject fastForwadPrefab = (GameObject)Resources.Load ("FastForwardArrows");
				mFastForwardGameObject = Instantiate (fastForwadPrefab);
				mFastForwardGameObject.transform.SetParent (mTaperFloor.transform, false);
				// Set height
				mFastForwardGameObject.transform.localPosition = new Vector3 (0, (Singleton<GameManager>.Instance.currentLevelData.taperHeight / 2) + 0.035f, 0);
				mFastForwardGameObject.transform.localEulerAngles = new Vector3 (90, 90, 0);
				mFastForwardGameObject.transform.Rotate (Vector3.down * Singleton<GameManager>.Instance.currentLevelData.taperAngle);
			}
			// Set duration and speed
			mTaperParams.fastForwardParams.duration = fastForwardParams.duration;
			mTaperParams.fastForwardParams.speed = fastForwardParams.speed;
		} else {
			Destroy (mFastForwardGameObject);
			mFastForwardGameObject = null;
		}
		mTaperParams.fastForwardParams.isActive = fastForwardParams.isActive;
	}

	/// <summary>
	/// The collider from setTaperFloorObject is enabled only on exit tapers, so OnTriggerEnter
	/// reacts only there.
	/// </summary>
	private void setBallExit (bool isActive)
	{
		mCollider.enabled = isActive;
		mTaperParams.isBallExit = isActive;
	}

	/// <summary>
	/// Replaces the element child. Each element is positioned from its own renderer bounds and the
	/// level sizes. None, or a type with no case below, only removes the old element.
	/// </summary>
	private void setElement (TaperElementParamsVO pTaperElementParamsVO)
	{
		//If the taper is already having a element we remove it
		if (!mTaperParams.elementParams.elementType.Equals (TaperElementParamsVO.ElementType.None)) {
			Destroy (mElementGameObject);
			mElementGameObject = null;
		}
		Renderer elementRendererForBoundsCalculation;
		switch (pTaperElementParamsVO.elementType) {
		case TaperElementParamsVO.ElementType.PortalWindow:
			//We create the portal, calculate rotation and position
			GameObject portalParticle = (GameObject)Resources.Load ("TowerPortal");
			mElementGameObject = Instantiate (portalParticle);
			mElementGameObject.transform.parent = gameObject.transform;
			mElementGameObject.transform.localEulerAngles = new Vector3 (0, 90, 0);
			//We need to calculate some bounds. For this we an inner renderer from the element
			elementRendererForBoundsCalculation = mElementGameObject.GetComponentInChildren<Renderer> ();
			// Portal: placed at -taperDepth/2 on X and centred on its bounds, with its base 0.07
			// below half the taper height, plus elementHeight.
			mElementGameObject.transform.localPosition = new Vector3 (-Singleton<GameManager>.Instance.currentLevelData.taperDepth / 2,
				elementRendererForBoundsCalculation.bounds.size.y / 2 + Singleton<GameManager>.Instance.currentLevelData.taperHeight / 2 - 0.07f + pTaperElementParamsVO.elementHeight, 0);
			break;
		case TaperElementParamsVO.ElementType.TowerPiler:
			GameObject tower = (GameObject)Resources.Load ("TowerPiller");
			mElementGameObject = Instantiate (tower);
			mElementGameObject.transform.parent = gameObject.transform;
			mElementGameObject.transform.localEulerAngles = new Vector3 (0, 0, 0);
			elementRendererForBoundsCalculation = mElementGameObject.GetComponentInChildren<Renderer> ();
			// Pillar: X is (taperDepth - width) / 2, and Y puts its top at taperHeight +
			// floorHeight + elementHeight.
			mElementGameObject.transform.localPosition = new Vector3 (
				(Singleton<GameManager>.Instance.currentLevelData.taperDepth - elementRendererForBoundsCalculation.bounds.size.x) / 2, 
				-(elementRendererForBoundsCalculation.bounds.size.y / 2) + Singleton<GameManager>.Instance.currentLevelData.taperHeight + Singleton<GameManager>.Instance.currentLevelData.floorHeight + pTaperElementParamsVO.elementHeight, 0);
			break;
		case TaperElementParamsVO.ElementType.TowerWindow:
			GameObject towerWindow = (GameObject)Resources.Load ("TowerWindow");
			mElementGameObject = Instantiate (towerWindow);
			mElementGameObject.transform.parent = gameObject.transform;
			mElementGameObject.transform.localEulerAngles = new Vector3 (0f, 90f, 0);
			elementRendererForBoundsCalculation = mElementGameObject.GetComponentInChildren<Renderer> ();
			mElementGameObject.transform.localPosition = new Vector3 (-Singleton<GameManager>.Instance.currentLevelData.taperDepth / 2,
				Singleton<GameManager>.Instance.currentLevelData.floorHeight / 2 + pTaperElementParamsVO.elementHeight, 0);
			break;
		case TaperElementParamsVO.ElementType.Hole:
			GameObject holeGameObject = (GameObject)Resources.Load ("HoleObject");
			mElementGameObject = Instantiate (holeGameObject);
			mElementGameObject.transform.parent = gameObject.transform;
			mElementGameObject.transform.localEulerAngles = new Vector3 (0, 90, 0);
			elementRendererForBoundsCalculation = mElementGameObject.GetComponentInChildren<Renderer> ();
			mElementGameObject.transform.localPosition = new Vector3 (-Singleton<GameManager>.Instance.currentLevelData.taperDepth / 2 + 0.05f, Singleton<GameManager>.Instance.currentLevelData.floorHeight / 2 + pTaperElementParamsVO.elementHeight, 0);
			break;
		}
		mTaperParams.elementParams = ObjectCopier.Clone (pTaperElementParamsVO);
	}

	/// <summary>
	/// Reports a bad ball that enters this taper's trigger collider, but only when the taper is a
	/// ball exit.
	/// </summary>
	void OnTriggerEnter (Collider other)
	{
		if (other.tag == Constants.TAG__BAD_BALL && mTaperParams.isBallExit) {
			Singleton<EventManagerScript>.Instance.TriggerEvent (EventManagerScript.EVENT__BAD_BALL_REACH_EXIT, other.gameObject);
		}
	}

	/// <summary>
	/// Called when a character reaches the taper. Each effect starts only from its waiting state,
	/// so repeated calls do nothing until that state returns.
	/// </summary>
	public void OnCharacterEnter ()
	{
		// Taper vanish logic
		if (mTaperParams.vanishParams.isVanish && mTaperParams.vanishParams.vanishState == TaperVanishParamsVO.VanishState.BeforVanish) {
			// This runs only from BeforVanish, so a segment already shaking or gone is not
			// restarted. The alpha drops over 0.25 s once falling, and the floor sinks one
			// taperHeight over vanishTime while shaking.
			Debug.Log ("Starting taper vanish (Index = " + mTaperParams.vanishParams.taperIndex + ")");
			float timeDuration = 0.25f;
			mTaperParams.vanishParams.alphaToDecreasePerTime = 1f / timeDuration;
			mTaperParams.vanishParams.heightLosePerTimeUnit = Singleton<GameManager>.Instance.currentLevelData.taperHeight / mTaperParams.vanishParams.vanishTime;
			mTaperParams.vanishParams.taperFloorMeshRenderer = mTaperFloor.GetComponent<MeshRenderer> ();
			mTaperParams.vanishParams.taperFloorMeshCollider = mTaperFloor.GetComponent<MeshCollider> ();
			mTaperParams.vanishParams.timeCounter = mTaperParams.vanishParams.vanishTime;
			mTaperParams.vanishParams.vanishState = TaperVanishParamsVO.VanishState.Shaking;
		}
		// Ghost creation logic 
		if (mTaperParams.ghostParams.isActive && mTaperParams.ghostParams.state == TaperGhostParamsVO.State.BeforeCreation) {
			Debug.Log ("Starting ghost creation (Index = " + mTaperParams.ghostParams.taperIndex + ")");
			// Update then counts creationTime down before the ghost appears.
			mTaperParams.ghostParams.timeCounter = mTaperParams.ghostParams.creationTime;
			mTaperParams.ghostParams.state = TaperGhostParamsVO.State.WaitingForCreation;
		}
	}

	/// <summary>
	/// Restarts the jumper animation from its first frame, which requires an existing jumper child.
	/// </summary>
	public void ActiveJumper ()
	{
		Animator jumperAnimator = mJumperGameObject.GetComponent<Animator> ();
		jumperAnimator.Play ("JumperAnimation", 0, 0f);
	}

	/// <summary>
	/// Removes the item and marks it collected. setItemParams will not rebuild an item whose params
	/// have isCollected set.
	/// </summary>
	public void ItemCollected ()
	{
		Destroy (mItemGameObject);
		mItemGameObject = null;
		mTaperParams.itemParams.isCollected = true;
	}

	/// <summary>
	/// The checkpoint helpers use the first CheckpointScript found among this taper's children.
	/// </summary>
	public void MarkCheckpointAsAlreadyReached ()
	{
		CheckpointScript checkpoint = gameObject.GetComponentInChildren<CheckpointScript> ();
		checkpoint.MarkCheckpointAlreadyReached ();
	}

	public void MarkCheckpoint ()
	{
		CheckpointScript checkpoint = gameObject.GetComponentInChildren<CheckpointScript> ();
		checkpoint.MarkCheckpoint ();
	}

	/// <summary>
	/// Reads the reached flag of that child checkpoint.
	/// </summary>
	public bool checkpointReached ()
	{
		CheckpointScript checkpoint = gameObject.GetComponentInChildren<CheckpointScript> ();
		return checkpoint.checkpointReached;
	}

	/// <summary>
	/// Puts the floor straight into AfterVanish without shaking or falling. Every material gets
	/// alpha 0, and the renderer and mesh collider are turned off.
	/// </summary>
	public void MarkTaperAsVanished ()
	{
		mTaperParams.vanishParams.taperFloorMeshRenderer = mTaperFloor.GetComponent<MeshRenderer> ();
		mTaperParams.vanishParams.taperFloorMeshCollider = mTaperFloor.GetComponent<MeshCollider> ();
		for (int i = 0; i < mTaperParams.vanishParams.taperFloorMeshRenderer.materials.Length; i++) {
			Color color = mTaperParams.vanishParams.taperFloorMeshRenderer.materials [i].color;
			color.a = 0;
			mTaperParams.vanishParams.taperFloorMeshRenderer.materials [i].color = color;
		}
		mTaperParams.vanishParams.vanishState = TaperVanishParamsVO.VanishState.AfterVanish;
		mTaperParams.vanishParams.taperFloorMeshRenderer.enabled = false;
		mTaperParams.vanishParams.taperFloorMeshCollider.enabled = false;
	}

	/// <summary>
	/// Toggles every feature whose trigger index matches: move, fire spitter and log. Returns 1 if
	/// the last matching feature was switched on, -1 if it was switched off, and 0 if none matched.
	/// Example: if move is waiting and log is active, both on index 3, move turns on, log stops,
	/// and -1 is returned.
	/// </summary>
	public int ActivateTrigger (int triggerIndex)
	{
		int result = 0;
		if ((triggerIndex == mTaperParams.moveParams.triggerIndex)) {
			if (mTaperParams.moveParams.state == TaperMoveParamsVO.State.WaitingForTrigger) {
				Debug.Log ("TaperMove trigger activated");
				mTaperParams.moveParams.state = TaperMoveParamsVO.State.Active;
				result = 1;
			} else {
				Debug.Log ("TaperMove trigger deactivated");
				mTaperParams.moveParams.state = TaperMoveParamsVO.State.WaitingForTrigger;
				result = -1;
			}
		}
		if (triggerIndex == mTaperParams.fireSpitterParams.triggerIndex) {
			if (mTaperParams.fireSpitterParams.state == TaperFireSpitterParamsVO.State.WaitingForTrigger) {
				Debug.Log ("FireSpitter trigger activated");
				mTaperParams.fireSpitterParams.state = TaperFireSpitterParamsVO.State.Active;
				result = 1;
			} else {
				Debug.Log ("FireSpitter trigger deactivated");
				mTaperParams.fireSpitterParams.state = TaperFireSpitterParamsVO.State.WaitingForTrigger;
				result = -1;
			}
		}
		if (triggerIndex == mTaperParams.logParams.triggerIndex) {
			if (mTaperParams.logParams.state == TaperLogParamsVO.State.WaitingForTrigger) {
				Debug.Log ("Log trigger activated");
				mTaperParams.logParams.state = TaperLogParamsVO.State.Active;
				// The log also needs its LogMovement started or stopped. Move and fire spitter
				// only need the state, which FixedUpdate and Update check.
				mLogMovementScript.setMoving (true, mTaperParams.logParams.startMoveTime);
				result = 1;
			} else {
				Debug.Log ("log trigger deactivated");
				mTaperParams.logParams.state = TaperLogParamsVO.State.WaitingForTrigger;
				mLogMovementScript.setMoving (false, 0f);
				result = -1;
			}
		}
		return result;
	}
}
