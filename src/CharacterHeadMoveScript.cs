/*
 * Tilts a character's head at random moments. A looping coroutine waits 2 to 4 seconds, then sets
 * a new roll angle between -7 and 7 degrees.
 */
using UnityEngine;
using System.Collections;

public class CharacterHeadMoveScript : MonoBehaviour 
{

	static float HEAD_MIN_ANGLE = -7f;
	static float HEAD_MAX_ANGLE = 7f;
	
	static float MOVE_INTERVAL_MIN = 2f;
	static float MOVE_INTERVAL_MAX = 4f;

	private float headAngle;

	// Use this for initialization
	void Start () 
	{
		StartCoroutine ("HandleMovement");
	}

	IEnumerator HandleMovement()
	{
		while (true) 
		{
			float randomInterval = Random.Range(MOVE_INTERVAL_MIN,MOVE_INTERVAL_MAX);
			yield return new WaitForSeconds(randomInterval);

			headAngle = Random.Range(HEAD_MIN_ANGLE, HEAD_MAX_ANGLE);
			// Only the Z rotation is replaced. X and Y are kept, so the head tilts in the screen
			// plane.
			gameObject.transform.localEulerAngles = new Vector3(gameObject.transform.localEulerAngles.x, gameObject.transform.localEulerAngles.y, headAngle);
		}
	}
}
