/*
 * Controls a ghost's "Character" child, which Start finds by name and deactivates. ShowCharacter
 * activates it and grows it from zero to full size over half a second. HideCharacter shrinks it to
 * zero over GHOST_HIDE_EFFECT_TIME. All phases share the single timeCounter, so each call to
 * StartEnterEffect, ShowCharacter or HideCharacter restarts that countdown.
 */
using UnityEngine;

public class GhostScript : MonoBehaviour
{	
	private GameObject mCharacter;
	private bool isInHideEffect;
	private bool isInShowEffect = true;


	//Show effect
	private bool mBShowCharacterEffect;
	private float mShowCharacterEffectTimeCounter = 0;

	// Use this for initialization
	void Start () {
		for(int i = 0; i < gameObject.transform.childCount; i++) {
			if(gameObject.transform.GetChild(i).name == "Character") {
				mCharacter = gameObject.transform.GetChild(i).gameObject;
				mCharacter.SetActive(false);
			}
		}

	}

	float timeCounter = 0;

	// Update is called once per frame
	void Update () {
		// isInShowEffect starts true, so this countdown only runs once StartEnterEffect has loaded
		// timeCounter, and it clears the flag when the counter reaches zero.
		if(isInShowEffect && timeCounter > 0) {
			timeCounter -= Time.deltaTime;
			if(timeCounter <= 0) {
				timeCounter = 0;
				isInShowEffect = false;
			}
		}
		else if(!isInShowEffect && !isInHideEffect && timeCounter > 0) {
			timeCounter -= Time.deltaTime;
			if(timeCounter <= 0) {
				timeCounter = 0;
			}
		}

		//Effect by coding
		if(mBShowCharacterEffect && mShowCharacterEffectTimeCounter > 0) {
			mShowCharacterEffectTimeCounter -= Time.deltaTime;
			if(mShowCharacterEffectTimeCounter <= 0) {
				mShowCharacterEffectTimeCounter = 0;
				mCharacter.transform.localScale = Vector3.one;
			}
			else {
				// Scale is 1 - 2 × remaining time: at 0.5 s left it is 0, at 0.25 s it is 0.5, and
				// the branch above snaps it to exactly 1 at zero.
				mCharacter.transform.localScale = new Vector3(1 - mShowCharacterEffectTimeCounter * 2, 1 - mShowCharacterEffectTimeCounter * 2, 1 - mShowCharacterEffectTimeCounter * 2);
			}
		}

		if(isInHideEffect) {
			timeCounter -= Time.deltaTime;
			if(timeCounter <= 0) {
				timeCounter = 0;
				isInHideEffect = false;
			}
			// Runs from 1 down to 0 as the counter drains; halfway through the hide time the
			// character is at half size, and on the last frame it is 0.
			float scale = timeCounter / AppConfigurationScript.GHOST_HIDE_EFFECT_TIME;
			mCharacter.transform.localScale = new Vector3(scale, scale, scale);
		}

	}

	public void StartEnterEffect() {
		timeCounter = AppConfigurationScript.GHOST_SHOW_EFFECT_TIME;
	}

	public void ShowCharacter() {
		mCharacter.SetActive(true);
		isInShowEffect = false;

		//DoScale effect
		mShowCharacterEffectTimeCounter = 0.5f;
		mBShowCharacterEffect = true;

		// With isInShowEffect cleared and no hide running, this value just counts down in the
		// second branch of Update without changing the scale.
		timeCounter = AppConfigurationScript.GHOST_HIDE_EFFECT_TIME;
	}

	public void HideCharacter() {
		timeCounter = AppConfigurationScript.GHOST_HIDE_EFFECT_TIME;
		isInHideEffect = true;
	}
}
