/*
 * Central sound player that Initialize sets up once: it loads every effect clip from Resources and
 * adds four AudioSource components to this object, one shared source for one-shot effects and
 * three looping sources for fire, dome and earthquake. Effect and loop play methods run only while
 * the player's soundsEnabled setting is on, and music methods only while musicEnabled is on. Stop
 * methods and pauseGameScreenMusic skip that check. Music sources are found by name on the
 * OpeningScreensScene or GameScene object, and world tracks are loaded asynchronously in a
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class AudioManager : Singleton<AudioManager>
{
	/// <summary>
	/// Effect clips filled by Init. Resources.Load returns null when no asset has the given name,
	/// and the as cast keeps it null, so a missing file only shows up when its clip is played.
	/// </summary>
	private AudioClip sound__pickupCoin;
	private AudioClip sound__characterCollisionWithBadBall;
	private AudioClip sound__popup;
	private AudioClip sound__fall_and_screem;
	private AudioClip sound__hit;
	private AudioClip sound__broken_glass;
	private AudioClip sound__taper_vanish;
	private AudioClip sound__boing;
	private AudioClip sound__click;
	private AudioClip sound__checkpoint;
	private AudioClip sound__level_win;
	private AudioClip sound__jump;
	private AudioClip sound__ff;
	private AudioClip sound__ball_hit_magic;
	private AudioClip sound_stars;
	private AudioClip sound_burned;
	private AudioClip sound_alarm;
	private AudioClip sound_fire_shoot;
	private AudioClip sound_trigger_click;
	private AudioClip sound_ghost_create;
	private AudioClip sound_clock_tick;
	private AudioClip sound_buzzer;
	private AudioClip sound_swosh;

	/// <summary>
	/// Shared by every one-shot effect: PlayOneShot leaves the source's clip untouched, so
	/// overlapping effects mix instead of cutting each other off.
	/// </summary>
	private AudioSource soundsAudioSource;
	/// <summary>
	/// Looping ambient sources, one per effect, so starting or stopping one never disturbs the
	/// others or the one-shot source.
	/// </summary>
	private AudioSource mRingOfFireAudioSource;
	private AudioSource mDomeAudioSource;
	private AudioSource mEarthquakeAudioSource;

	protected AudioManager ()
	{
	}

	/// <summary>
	/// Must run before any play or stop method, since every source and clip field is null until
	/// then; each call adds another four AudioSource components to this object.
	/// </summary>
	public void Initialize() {
		Init ();
	}

	private void Init() {

		//sounds
		sound__pickupCoin = Resources.Load("coin_pickup_sound") as AudioClip;
		sound__characterCollisionWithBadBall = Resources.Load("blast_sound") as AudioClip;
		sound__popup = Resources.Load("popup_sound") as AudioClip;
		sound__fall_and_screem = Resources.Load("fall_and_screem_sound") as AudioClip;
		sound__hit = Resources.Load("hit_sound") as AudioClip;
		sound__broken_glass = Resources.Load("broken_glass_sound") as AudioClip;
		sound__taper_vanish = Resources.Load("taper_vanish_sound") as AudioClip;
		sound__boing = Resources.Load("boing_sound") as AudioClip;
		sound__click = Resources.Load("ui_button_click") as AudioClip;
		sound__checkpoint = Resources.Load("checkpoint_reached") as AudioClip;
		sound__level_win = Resources.Load("level_end_success") as AudioClip;
		sound__jump = Resources.Load("jump_sound") as AudioClip;
		sound__ff = Resources.Load("fast_forward_sound") as AudioClip;
		sound__ball_hit_magic = Resources.Load("ball_hit_magic_sound") as AudioClip;
		sound_stars = Resources.Load("stars_sound") as AudioClip;
		sound_burned = Resources.Load("burned_sound") as AudioClip;
		sound_alarm = Resources.Load("alarm_sound") as AudioClip;
		sound_fire_shoot = Resources.Load("fire_shoot") as AudioClip;
		sound_trigger_click = Resources.Load("trigger_click") as AudioClip;
		sound_ghost_create = Resources.Load("ghost_create") as AudioClip;
		sound_clock_tick = Resources.Load("click_tick_sound") as AudioClip;
		sound_buzzer = Resources.Load("buzzer_sound") as AudioClip;
		sound_swosh = Resources.Load("swosh_sound") as AudioClip;

		//ring of fire audio source
		mRingOfFireAudioSource = gameObject.AddComponent<AudioSource> ();
		mRingOfFireAudioSource.clip = Resources.Load("FireLoop2") as AudioClip;
		mRingOfFireAudioSource.loop = true;
		mRingOfFireAudioSource.volume = 0.1f;
		// Fully 3D with linear rolloff: loudness stays at the set volume up to minDistance, 1 by
		// default, then falls in a straight line to silence at 3.3 units, so it is about half as
		// loud at 2.15 units.
		mRingOfFireAudioSource.spatialBlend = 1f;
		mRingOfFireAudioSource.maxDistance = 3.3f;
		mRingOfFireAudioSource.rolloffMode = AudioRolloffMode.Linear;
		// A spread of 180 degrees widens the panning, so the fire is heard from a broad arc rather
		// than from one point.
		mRingOfFireAudioSource.spread = 180f;

		//dome audio source
		mDomeAudioSource = gameObject.AddComponent<AudioSource> ();
		mDomeAudioSource.clip = Resources.Load("dome_sound") as AudioClip;
		mDomeAudioSource.loop = true;
		mDomeAudioSource.volume = 0.3f;

		//earthquake audio source
		mEarthquakeAudioSource = gameObject.AddComponent<AudioSource> ();
		mEarthquakeAudioSource.clip = Resources.Load("earthquake_sound") as AudioClip;
		mEarthquakeAudioSource.loop = true;
		mEarthquakeAudioSource.volume = 0.5f;

		//general audio source
		soundsAudioSource = gameObject.AddComponent<AudioSource>();
	}
		
	/// <summary>
	/// The setting is read only when playback starts; turning sounds off later does not stop a loop
	/// that is already running, which needs the matching stop call.
	/// </summary>
	public void playRingOfFireSound() {
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			// Calling Play on a source that is already playing restarts the loop from the
			// beginning.
			mRingOfFireAudioSource.Play ();
		}
	}

	public void stopRingOfFireSound() {
		// Runs whatever the sound setting is, so loops can always be silenced.
		if(mRingOfFireAudioSource.isPlaying) {
			mRingOfFireAudioSource.Stop ();
		}
	}

	public void playDomeSound() {
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			mDomeAudioSource.Play ();
		}
	}

	public void stopDomeSound() {
		if(mDomeAudioSource.isPlaying) {
			mDomeAudioSource.Stop ();
		}
	}

	public void playEarthquakeSound() {
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			mEarthquakeAudioSource.Play ();
		}
	}

	public void stopEarthquakeSound() {
		if(mEarthquakeAudioSource.isPlaying) {
			mEarthquakeAudioSource.Stop ();
		}
	}

	/// <summary>
	/// Each effect method below follows this pattern: check soundsEnabled, then play its preloaded
	/// clip once on the shared source.
	/// </summary>
	public void playPickupCoinSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__pickupCoin);
		}
	}

	public void playBadBallCollisionSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__characterCollisionWithBadBall);
		}
	}

	public void playPopupSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__popup);
		}
	}

	public void playFallAndScreemSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__fall_and_screem);
		}
	}

	public void playHitSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__hit);
		}
	}

	public void playBrokenGlassSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__broken_glass);
		}
	}

	public void playTaperVanishSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__taper_vanish);
		}
	}

	public void playBoingSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__boing);
		}
	}

	public void playClickSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__click);
		}
	}

	public void playCheckpointReachedSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__checkpoint);
		}
	}

	public void playLevelWinSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__level_win);
		}
	}

	public void playJumpSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__jump);
		}
	}

	public void playFFSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__ff);
		}
	}

	public void playBallHitMagicFSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound__ball_hit_magic);
		}
	}

	public void playStarsSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound_stars);
		}
	}

	public void playBurnedSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound_burned);
		}
	}

	public void playAlarmSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound_alarm);
		}
	}

	public void playFireShoot () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound_fire_shoot);
		}
	}

	public void playTriggerClick () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound_trigger_click);
		}
	}

	public void playGhostCreate () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound_ghost_create);
		}
	}

	public void playClockTickSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound_clock_tick);
		}
	}

	public void playBuzzerSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound_buzzer);
		}
	}

	public void playSworshSound () 
	{	
		if(GameManager.Instance.playerData.general.soundsEnabled) {
			soundsAudioSource.PlayOneShot(sound_swosh);
		}
	}


	/// <summary>
	/// Needs an active GameObject named OpeningScreensScene with an Animator and an AudioSource;
	/// GameObject.Find returns null otherwise and the call throws.
	/// </summary>
	public void playOpeningScreenMusic () 
	{	
		if(GameManager.Instance.playerData.general.musicEnabled) {
			GameObject.Find("OpeningScreensScene").GetComponent<Animator>().Play("openingScreenMusicFadeInAnimation");
			AudioSource audioSource = GameObject.Find("OpeningScreensScene").GetComponent<AudioSource>();
			audioSource.Play();
		}
	}

	/// <summary>
	/// Only switches the Animator to the named state; the AudioSource keeps playing until
	/// stopOpeningScreenMusic is called.
	/// </summary>
	public void fadeOutOpeningScreenMusic () 
	{	
		if(GameManager.Instance.playerData.general.musicEnabled) {
			GameObject.Find("OpeningScreensScene").GetComponent<Animator>().Play("openingScreenMusicFadeOutAnimation");
		}
	}

	/// <summary>
	/// No musicEnabled check, so music can still be stopped after the player turns it off.
	/// </summary>
	public void stopOpeningScreenMusic () 
	{	
		AudioSource audioSource = GameObject.Find("OpeningScreensScene").GetComponent<AudioSource>();
		audioSource.Stop();
	}

	/// <summary>
	/// Starts a load only when the GameScene source holds no clip or a different one; otherwise it
	/// calls Play only if the source is not already playing.
	/// </summary>
	public void playGameScreenMusic () 
	{	
		if(GameManager.Instance.playerData.general.musicEnabled) {
			AudioSource gameScreenAudioSource = GameObject.Find ("GameScene").GetComponent<AudioSource> ();

			// currentWorld counts from zero while the track names count from one, e.g. world 0
			// gives music_world1.
			string worldMusicResourceName = "music_world" + (GameManager.Instance.currentWorld+1);
			// A clip loaded from Resources carries its asset's name, so this matches a track
			// loaded earlier; after the world-complete track has played, the check fails and the
			// world track is loaded again.
			if ((gameScreenAudioSource.clip == null) || (gameScreenAudioSource.clip.name != worldMusicResourceName)) {
				StartCoroutine (LoadWorldMusic(worldMusicResourceName));
			}
			else if (!gameScreenAudioSource.isPlaying) {
				gameScreenAudioSource.Play ();
			}
		}
	}

	/// <summary>
	/// Replaces the GameScene clip, so the next playGameScreenMusic call sees a different name and
	/// reloads the world track.
	/// </summary>
	public void playWorldCompleteMusic () 
	{	
		if(GameManager.Instance.playerData.general.musicEnabled) {
			StartCoroutine (LoadWorldMusic("world_complete_music"));
		}
	}

	/// <summary>
	/// Polls the request every 0.2 seconds, so playback can start up to 0.2 seconds after loading
	/// ends; if two loads overlap, whichever finishes last owns the clip.
	/// </summary>
	private IEnumerator LoadWorldMusic(string worldMusicResourceName) {
		Debug.Log ("Loading world music");
		ResourceRequest resourceRequest = Resources.LoadAsync<AudioClip> (worldMusicResourceName);
		while (!resourceRequest.isDone) {
			yield return new WaitForSeconds (0.2f);
		}

		Debug.Log ("World music loaded");

		// GameScene is looked up after loading, so it must still exist when the coroutine resumes;
		// if no asset matched the name, asset is null and the source is left with no clip.
		AudioSource gameScreenAudioSource = GameObject.Find ("GameScene").GetComponent<AudioSource> ();
		gameScreenAudioSource.clip = resourceRequest.asset as AudioClip;
		gameScreenAudioSource.Play ();
	}

	public void stopGameScreenMusic () 
	{	
		AudioSource gameScreenAudioSource = GameObject.Find("GameScene").GetComponent<AudioSource>();
		gameScreenAudioSource.Stop();
	}

	public void pauseGameScreenMusic () 
	{	
		AudioSource gameScreenAudioSource = GameObject.Find("GameScene").GetComponent<AudioSource>();
		gameScreenAudioSource.Pause();
	}

}
