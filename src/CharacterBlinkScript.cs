/*
 * Makes a character blink at random moments. A coroutine started once waits 2 to 4 seconds, shows
 * the eye image for 0.1 seconds, hides it again and repeats for as long as the object lives.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CharacterBlinkScript : MonoBehaviour {

	private Image eyeImage;

	static float BLINK_INTERVAL_MIN = 2f;
	static float BLINK_INTERVAL_MAX = 4f;
	static float BLINK_TIME = 0.1f;


	// Use this for initialization
	void Start () 
	{
		eyeImage = gameObject.GetComponent<Image>();
		StartCoroutine ("HandleBlink");
	}

	IEnumerator HandleBlink()
	{
		while (true) 
		{
			float randomInterval = Random.Range(BLINK_INTERVAL_MIN,BLINK_INTERVAL_MAX);
			yield return new WaitForSeconds(randomInterval);

			// The enabled image is the closed-eye frame drawn over the open eyes.
			eyeImage.enabled = true;
			//close eyes
			yield return new WaitForSeconds(BLINK_TIME);
			eyeImage.enabled = false;
		}
	}

}
