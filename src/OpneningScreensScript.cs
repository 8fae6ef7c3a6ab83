/*
 * Drives the opening menu scene: a state machine over OpeningScreenState moves between the welcome
 * screen, level selection, settings and popup messages, while a flock of decorative birds drifts
 * across the background. SetScreenState starts each change by playing an animation or showing a
 * popup and subscribing a one-shot handler on the EventManagerScript singleton. Each handler
 * unsubscribes itself, wires the popup's buttons and clears mDuringTransition, which onBackPressed
 * checks before it reacts to Escape. Animation-event methods finish the canvas swaps. Level clicks
 * arrive through the level-selected event and lead to the boss-stars popup, the energy popup or
 * the game scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OpneningScreensScript : MonoBehaviour
{
    /// <summary>
    /// Range for a bird's random uniform scale; the same value also sets the bird's speed and the
    /// height of its vertical wave.
    /// </summary>
    private static float BIRDS_SCALE_MIN = 0.1f;
    private static float BIRDS_SCALE_MAX = 0.8f;

    /// <summary>
    /// Multiplied by the random scale to get a bird's speed, so smaller birds fly slower; for
    /// example, scale 0.5 gives speed 10, and Update then moves the bird 10*10=100 local units per
    /// second.
    /// </summary>
    private static float BIRDS_SPEED = 20.0f;

    /// <summary>
    /// Number of birds created once in Start and reused for the lifetime of the scene.
    /// </summary>
    private static int NUM_OF_BIRDS = 8;

    /// <summary>
    /// Per-bird state shared by Update, which moves the bird while startedMoving is true, and the
    /// showBird coroutine, which resets and relaunches it.
    /// </summary>
    class BirdClass
    {
        public GameObject gameObject;
        /// <summary>
        /// False while showBird is placing the bird or waiting to relaunch it, so Update leaves the
        /// bird where it is.
        /// </summary>
        public bool startedMoving;
        public float speed = 1.0f;
        /// <summary>
        /// True only for the first launch, which places the bird anywhere across the width instead
        /// of at the right edge and starts it with no delay.
        /// </summary>
        public bool firstTime = true;
    }

    /// <summary>
    /// SetScreenState acts on the pair of old and new values, so the same target state can play
    /// different animations depending on the screen it comes from.
    /// </summary>
    enum OpeningScreenState
    { 
        /// <summary>
        /// Initial value, so the first SetScreenState call from Start sets up the canvases directly
        /// instead of animating away from another screen.
        /// </summary>
        None,
        WelcomeScreen,
        LevelSelection,
        ShowQuitMessage,
        ShowSettings,
        GoingToGame,
        AddLives,
        RateUsBox,
        NotEnoughStarsForBoss
    };

    /// <summary>
    /// SetScreenState assigns this only after its switch, so every case can still read the state
    /// being left.
    /// </summary>
    OpeningScreenState mCurrentOpeningScreenState;
    BirdClass[] mBirds;

    /// <summary>
    /// Half the screen width plus 30%: the x where relaunched birds start, and the negative bound
    /// past which a bird is recycled.
    /// </summary>
    float mStartPositionRight;

    GameObject mLevelSelectionCanvas;
	Canvas mWelcomeScreenCanvas;
    Canvas mSettingsCanvas;

    /// <summary>
    /// Parent transform for the bird instances.
    /// </summary>
    GameObject mAllBesidePlayButton;

    Animator mSettingAnimator;
    Animator mWelcomeScreenAnimator;
    Animator mLevelSelectionAnimator;

    /// <summary>
    /// Text for the boss popup, filled in just before each switch to NotEnoughStarsForBoss.
    /// </summary>
    string mBossMinStarsText;
    PopupMessageScript mPopupMessageScript;

    /// <summary>
    /// Set while an animation or a popup show/hide is running; onBackPressed ignores Escape while
    /// it is true, and the animation-finished handlers clear it.
    /// </summary>
    bool mDuringTransition;
	
    void SetTransition(bool isInTransition)
    {
        if (isInTransition != mDuringTransition)
        {
            mDuringTransition = isInTransition;
        }
    }

    // Set the current screen state. Also trigger new state components.
    void SetScreenState(OpeningScreenState newState)
    {
        // New state must be different from the old one
        if (newState != mCurrentOpeningScreenState)
        {
            Debug.Log("Changing state to: " + newState);

            // Each case starts the visuals for leaving the previous state and entering the new
            // one; any work that has to wait for an animation goes in the handler subscribed here.
            switch (newState)
            {
                // Coming from settings, the panel is hidden first; OnSettingHideAnimationFinished
                // then sees the state already set to RateUsBox and opens the popup at that point.
                case OpeningScreenState.RateUsBox:
                    // from settings we do something special
                    if (mCurrentOpeningScreenState == OpeningScreenState.ShowSettings)
                    {
                        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__ON_SETTINGS_HIDE_ANIMATION_FINISHED, OnSettingHideAnimationFinished);
                        mSettingAnimator.Play("HideSettingsAnimation");
                    }
                    else
                    {
                        // Opening message prompt for user to rate us
                        mPopupMessageScript.ShowPopup(LangScript.getString("PLEASE_RATE_US"), PopupMessageScript.Type.RateUs);
                        // The popup's buttons are wired only once it has finished appearing, in
                        // OnRateScreenShowAnimationFinished.
                        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_SHOW_ANIMATION_FINISHED, OnRateScreenShowAnimationFinished);
                        SetTransition(true);
                    }
                    break;
                case OpeningScreenState.ShowQuitMessage:
                    // Opening message prompt for user to quit
                    mPopupMessageScript.ShowPopup(LangScript.getString("WELCOE_SCREEN__ARE_YOU_SURE_QUIT"), PopupMessageScript.Type.QuitYesNo);
                    Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_SHOW_ANIMATION_FINISHED, OnQuitScreenShowAnimationFinished);
                    SetTransition(true);
                    break;
                case OpeningScreenState.ShowSettings:
					Singleton<AnalyticsUtils>.Instance.SendScreenEvent(AnalyticsUtils.SCREEN_SETTINGS);
                    // The canvas is enabled before the show animation plays so that the animation
                    // is visible.
                    mSettingsCanvas.enabled = true;
                    Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__ON_SETTINGS_SHOW_ANIMATION_FINISHED, OnSettingShowAnimationFinished);
                    mSettingAnimator.Play("ShowSettingsAnimation");
                    Singleton<AudioManager>.Instance.playPopupSound();
                    SetTransition(true);
                    break;
                case OpeningScreenState.WelcomeScreen:
					Singleton<AnalyticsUtils>.Instance.SendScreenEvent(AnalyticsUtils.SCREEN_WELCOME);
                    
                    // Come back from menu
                    if (mCurrentOpeningScreenState == OpeningScreenState.None)
                    {
                        // Entering straight from scene start: the level selection is deactivated
                        // and the welcome canvas shown without a back animation.
                        mLevelSelectionCanvas.SetActive(false);
                        mWelcomeScreenCanvas.enabled = true;
                        mSettingsCanvas.enabled = false;
                        mWelcomeScreenAnimator.Play("OpeningScreenShowAnimation");
                    }
                    // Come back from level
                    else if (mCurrentOpeningScreenState == OpeningScreenState.LevelSelection)
                    {
                        // Its end calls OnLevelScreenBackToWelcomeAnimationFinished, which shows
                        // the welcome screen because the state is WelcomeScreen by then.
                        mLevelSelectionAnimator.Play("BackToWelcomeScreenAnimation");
                    }
                    else if (mCurrentOpeningScreenState == OpeningScreenState.ShowQuitMessage)
                    {
                        // Only hides the popup; the close method that led here has already
                        // subscribed the hide-finished handler that clears the transition flag.
                        mPopupMessageScript.HidePopup();
                    }
                    else if (mCurrentOpeningScreenState == OpeningScreenState.RateUsBox)
                    {
                        mPopupMessageScript.HidePopup();                        
                    }
                    else if (mCurrentOpeningScreenState == OpeningScreenState.ShowSettings)
                    {
                        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__ON_SETTINGS_HIDE_ANIMATION_FINISHED, OnSettingHideAnimationFinished);
                        mSettingAnimator.Play("HideSettingsAnimation");
                    }
                    
                    // Every way into the welcome screen sets the flag;
                    // OnShowWelcomeScreenAnimationFinished or a popup/settings hide handler clears
                    // it.
                    SetTransition(true);
                    // Each entry to the welcome screen restarts the two-second rate-us check.
                    StartCoroutine(CheckRateUsConditions());
                    break;
                case OpeningScreenState.LevelSelection:
					Singleton<AnalyticsUtils>.Instance.SendScreenEvent(AnalyticsUtils.SCREEN_LEVELS);
                    // come from welcome screen
                    if (mCurrentOpeningScreenState == OpeningScreenState.WelcomeScreen)
                    {
                        // The end of this hide animation calls OnOpeningScreenAnimationFinished,
                        // which activates and shows the level selection.
                        mWelcomeScreenAnimator.Play("OpeningScreenHideAnimation");
                    }
                    else if (mCurrentOpeningScreenState == OpeningScreenState.AddLives || mCurrentOpeningScreenState == OpeningScreenState.NotEnoughStarsForBoss)
                    {
                        // Returning from a popup leaves the level screen as it is and hides only
                        // the popup.
                        mPopupMessageScript.HidePopup();
                    }
                    else if (mCurrentOpeningScreenState == OpeningScreenState.None)
                    {
                        mLevelSelectionCanvas.SetActive(true);
                        mWelcomeScreenCanvas.enabled = false;
                        mSettingsCanvas.enabled = false;
                        mLevelSelectionAnimator.Play("ShowLevelSelectionAnimation");
                    }
                    SetTransition(true);
                    break;
                case OpeningScreenState.GoingToGame:
                    Singleton<AudioManager>.Instance.fadeOutOpeningScreenMusic();
                    
                    // GoingToGame reuses the back animation; its finish handler loads the game
                    // scene because the state is GoingToGame.
                    mLevelSelectionAnimator.Play("BackToWelcomeScreenAnimation");
                    SetTransition(true);
                    break;
                case OpeningScreenState.AddLives:
                    // Picks PlusNotFull when lives are below the maximum and PlusFull otherwise;
                    // OnEnergyMessageShowAnimationFinished later reads the popup type to wire the
                    // buttons.
                    if (Singleton<GameManager>.Instance.playerData.energySystem.currentCount < Singleton<GameManager>.Instance.playerData.energySystem.maxCount)
                    {
						Singleton<AnalyticsUtils>.Instance.SendClickAction(AnalyticsUtils.CLICK_ADD_LIVES_NOT_FULL);
                        mPopupMessageScript.ShowPopup(LangScript.getString("LEVELS_SCREEN__PLUS_TEXT_NOT_FULL"), PopupMessageScript.Type.PlusNotFull);
                    }
                    else
                    {
						Singleton<AnalyticsUtils>.Instance.SendClickAction(AnalyticsUtils.CLICK_ADD_LIVES_FULL);
                        mPopupMessageScript.ShowPopup(LangScript.getString("LEVELS_SCREEN__PLUS_TEXT_FULL"), PopupMessageScript.Type.PlusFull);
                    }
                    Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_SHOW_ANIMATION_FINISHED, OnEnergyMessageShowAnimationFinished);
                    SetTransition(true);
                    break;
                case OpeningScreenState.NotEnoughStarsForBoss:
                    mPopupMessageScript.ShowPopup(mBossMinStarsText, PopupMessageScript.Type.Ok);
                    // The OK button is listened for at once and no transition is set;
                    // onBackPressed has no branch for this state, so Escape does nothing while
                    // this popup is open.
                    Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON3_CLICK, OnNotEnoughStarsMessageClose);
                    break;
            }

            // Assigned last so that the cases above compare against the state being left.
            mCurrentOpeningScreenState = newState;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The objects are found by name, so the scene must contain these exact names; the
        // animators are read from the same objects.
        mLevelSelectionCanvas = GameObject.Find("LevelSelectionCanvas");
		mWelcomeScreenCanvas = GameObject.Find("WelcomeScreenCanvas").GetComponent<Canvas>();
        mSettingsCanvas = GameObject.Find("SettingsPanelCanvas").GetComponent<Canvas>();

        mAllBesidePlayButton = GameObject.Find("AllBesidePlayButton");

        mPopupMessageScript = GameObject.Find("PopupMessageCanvas").GetComponent<PopupMessageScript>();

        mSettingAnimator = mSettingsCanvas.gameObject.GetComponent<Animator>();
        mWelcomeScreenAnimator =  mWelcomeScreenCanvas.GetComponent<Animator>();
        mLevelSelectionAnimator = mLevelSelectionCanvas.GetComponent<Animator>();
        // For example, if SCREEN_WIDTH were 1000, birds would start at x=650 and be recycled once
        // past -650.
        mStartPositionRight = Constants.SCREEN_WIDTH / 2f * 1.3f;

		mBirds = new BirdClass[NUM_OF_BIRDS];
        Debug.Log("Num of birds: " + NUM_OF_BIRDS);
		for (int i = 0; i < NUM_OF_BIRDS; ++i)
		{
			mBirds[i] = new BirdClass();
			// Each bird is a new instance of the prefab loaded from Resources; sibling index 2
			// sets its drawing order among the parent's other children.
			mBirds[i].gameObject = (GameObject)GameObject.Instantiate(Resources.Load("UI/BirdImage"));
            mBirds[i].gameObject.transform.SetParent(this.mAllBesidePlayButton.transform);
            mBirds[i].gameObject.transform.SetSiblingIndex(2);
			// First launch: showBird sees firstTime, places the bird at a random x and starts it
			// with no wait.
			StartCoroutine("showBird", mBirds[i]);
		}

        // Returning from a level opens directly on the level selection; otherwise the scene opens
        // on the welcome screen.
        if (Singleton<GameManager>.Instance.backFromGame)
        {
            SetScreenState(OpeningScreenState.LevelSelection);
        }
        else
        {
            SetScreenState(OpeningScreenState.WelcomeScreen);
        }

        Singleton<AudioManager>.Instance.playOpeningScreenMusic();
        
        // This subscription is made once and stays in place for the object's lifetime.
        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__LEVEL_SELECTED, OnLevelSelected);
    }

    // In 2 seconds, if we still on welcome screen we show the box.
    IEnumerator CheckRateUsConditions()
    {
        // If the user has left the welcome screen during these two seconds, the check does
        // nothing.
        yield return new WaitForSeconds(2.0f);
        if ((mCurrentOpeningScreenState == OpeningScreenState.WelcomeScreen) && RateUsUtilsScript.needToShowRateBox())
        {
            SetScreenState(OpeningScreenState.RateUsBox);
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
		for (int i = 0; i < NUM_OF_BIRDS; ++i)
		{
			if (mBirds[i].startedMoving)
			{
				// x falls by speed*10 units per second; for example, speed 10 at 60 fps moves
				// about 1.67 units per frame.
				float newPosX = mBirds[i].gameObject.transform.localPosition.x - Time.deltaTime * mBirds[i].speed * 10;
				// y moves by the sine of the new x times 200 times the bird's scale, so birds bob
				// more the larger they are.
				float newPosY = mBirds[i].gameObject.transform.localPosition.y - Time.deltaTime * Mathf.Sin(newPosX) * 200 * mBirds[i].gameObject.transform.localScale.x;
				mBirds[i].gameObject.transform.localPosition = new Vector2(newPosX, newPosY);

				// Once past the left bound the bird is relaunched; showBird clears startedMoving
				// immediately, so only one coroutine starts per pass.
				if (mBirds[i].gameObject.transform.localPosition.x < -mStartPositionRight) 
				{
					StartCoroutine("showBird", mBirds[i]);
				}
			}
		}

        // Unity also reports the Android back button as Escape, so both reach the same back
        // handler.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            onBackPressed();
        }
	}

	/// <summary>
	/// Resets a bird with a random height and scale and a start position, then sets startedMoving
	/// so that Update takes over.
	/// </summary>
	IEnumerator showBird(BirdClass birdClass)
	{
		// Heights run from the center up to 45% of the screen height above it.
		float birdHeight = Random.Range(0f, Constants.SCREEN_HEIGHT / 2f * 0.9f);
		float birdScale = Random.Range(BIRDS_SCALE_MIN, BIRDS_SCALE_MAX);
		// For example, scale 0.3 gives speed 6.
		birdClass.speed = BIRDS_SPEED * birdScale;
		birdClass.startedMoving = false;
		birdClass.gameObject.transform.localScale = new Vector2(birdScale, birdScale);

		if (birdClass.firstTime)
		{
			birdClass.gameObject.transform.localPosition = new Vector2(Random.Range(-mStartPositionRight, mStartPositionRight), birdHeight);
		}
		else
		{
			birdClass.gameObject.transform.localPosition = new Vector2(mStartPositionRight, birdHeight);
		}

		// Integer overload of Random.Range with an exclusive upper bound, so the wait is 0 or 1
		// second.
		float timeToWait = Random.Range(0, 2);
		Animator birdAnimation = birdClass.gameObject.GetComponent<Animator>();
		birdAnimation.StopPlayback();
		// The integer overload again, giving a normalized start time from 0 to 5.
		birdAnimation.Play("bird_animation_", -1, Random.Range(0, 6));

		// Relaunched birds wait before moving; the first launch starts at once.
		if (birdClass.firstTime == false)
		{
			yield return new WaitForSeconds(timeToWait);
		}

		birdClass.firstTime = false;
		birdClass.startedMoving = true;
	}

    public void OnPlayPressed()
    {
        Singleton<AudioManager>.Instance.playClickSound();
        SetScreenState(OpeningScreenState.LevelSelection);
    }

    void RateUsBoxYesPressed(object obj)
    {
        CloseRateUsMessage();
        OpenRateUsLink();
    }

    /// <summary>
    /// Records the yes answer and saves it before the store page opens outside the app.
    /// </summary>
    void OpenRateUsLink()
    {
        Singleton<GameManager>.Instance.playerData.rateUsSystem.userPressedYesOnRate = true;
        Singleton<GameManager>.Instance.SaveData();
        string url = "https://play.google.com/store/apps/details?id=com.example.towerclimb";
        Application.OpenURL(url);
    }

    void RateUsBoxNoPressed(object obj)
    {
        CloseRateUsMessage();
    }
    
    /// <summary>
    /// Unsubscribes both rate buttons so that later popups do not reach these handlers, and
    /// subscribes the hide-finished handler that clears the transition flag once the popup is gone.
    /// </summary>
    void CloseRateUsMessage()
    {
        Singleton<AudioManager>.Instance.playClickSound();
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON1_CLICK, RateUsBoxYesPressed);
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON2_CLICK, RateUsBoxNoPressed);
        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_HIDE_ANIMATION_FINISHED, OnPopupScreenHideAnimationFinished);
        SetScreenState(OpeningScreenState.WelcomeScreen);
    }

    void QuitMessageNoPressed(object obj)
    {
        CloseQuitMessage();
    }

    void QuitMessageYesPressed(object obj)
    {
        CloseQuitMessage();
        // The popup is closed first, then the application quits.
        Application.Quit();
    }
    
    void CloseQuitMessage()
    {

        // Same pattern as CloseRateUsMessage, applied to the quit popup's buttons.
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON1_CLICK, QuitMessageYesPressed);
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON2_CLICK, QuitMessageNoPressed);
        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_HIDE_ANIMATION_FINISHED, OnPopupScreenHideAnimationFinished);
        SetScreenState(OpeningScreenState.WelcomeScreen);
    }

	/// <summary>
	/// Each state goes through its normal close path, so the same unsubscribes run as with the
	/// popup's own buttons. RateUsBox, GoingToGame and NotEnoughStarsForBoss have no branch, so
	/// back does nothing there.
	/// </summary>
	public void onBackPressed()
	{
        if (mDuringTransition == false)
        {
            Singleton<AudioManager>.Instance.playClickSound();

            if (mCurrentOpeningScreenState == OpeningScreenState.WelcomeScreen)
            {
                SetScreenState(OpeningScreenState.ShowQuitMessage);
            }
            else if (mCurrentOpeningScreenState == OpeningScreenState.ShowQuitMessage)
            {
                QuitMessageNoPressed(null);
            }
            else if (mCurrentOpeningScreenState == OpeningScreenState.LevelSelection)
            {
                SetScreenState(OpeningScreenState.WelcomeScreen);
            }
            else if (mCurrentOpeningScreenState == OpeningScreenState.AddLives)
            {
                EnergyMessageClose(null);
            }
            else if (mCurrentOpeningScreenState == OpeningScreenState.ShowSettings)
            {
                OnCloseSettings(null);
            }
        }
    }

    public void OnSettingsToggle()
    {
		Singleton<AnalyticsUtils>.Instance.SendClickAction(AnalyticsUtils.CLICK_SETTINGS);
        Singleton<AudioManager>.Instance.playClickSound();
        SetScreenState(OpeningScreenState.ShowSettings);
    }

    // called from animation
    public void OnOpeningScreenAnimationFinished()
    {
        mLevelSelectionCanvas.SetActive(true);
        mWelcomeScreenCanvas.enabled = false;
        mLevelSelectionAnimator.Play("ShowLevelSelectionAnimation");
    }

    // called from animation
    public void OnShowWelcomeScreenAnimationFinished()
    {
        SetTransition(false);
    }

    // called from animation
    public void OnLevelScreenShowAnimationFinished()
    {
        SetTransition(false);

        // A pending energy or boss-stars popup flagged on the GameManager is shown after the level
        // screen appears, energy first. Each flag is cleared before use so the popup appears once.
        if (Singleton<GameManager>.Instance.needToShowEnergyPopup)
        {
            Singleton<GameManager>.Instance.needToShowEnergyPopup = false;
            SetScreenState(OpeningScreenState.AddLives);
        }
        else if (Singleton<GameManager>.Instance.needToShowNoEnoughStarsPopup)
        {
            Singleton<GameManager>.Instance.needToShowNoEnoughStarsPopup = false;
            mBossMinStarsText = LangScript.getString("LEVELS_SCREEN__NOT_ENOUGH_STARS_FOR_BOSS2");
            SetScreenState(OpeningScreenState.NotEnoughStarsForBoss);
        }
    }

    // called from animation
    public void OnLevelScreenBackToWelcomeAnimationFinished()
    {
        // The same animation end serves two states: WelcomeScreen shows the welcome canvas and
        // GoingToGame loads the game scene.
        if (mCurrentOpeningScreenState == OpeningScreenState.WelcomeScreen)
        {
            mWelcomeScreenAnimator.Play("OpeningScreenShowAnimation");
            mLevelSelectionCanvas.SetActive(false);
            mWelcomeScreenCanvas.enabled = true;
        }
        else if (mCurrentOpeningScreenState == OpeningScreenState.GoingToGame)
        {
            SceneManager.LoadScene("GameScene");
        }
    }

    public void OnPopupScreenHideAnimationFinished(object obj)
    {
        // One-shot handler: it unsubscribes itself so that the next popup hide does not trigger it
        // again.
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_HIDE_ANIMATION_FINISHED, OnPopupScreenHideAnimationFinished);
        SetTransition(false);
    }

    public void OnRateScreenShowAnimationFinished(object obj)
    {
        SetTransition(false);
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_SHOW_ANIMATION_FINISHED, OnRateScreenShowAnimationFinished);
        // Buttons become live only after the show animation: BUTTON1 is yes and BUTTON2 is no.
        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON1_CLICK, RateUsBoxYesPressed);
        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON2_CLICK, RateUsBoxNoPressed);
    }

    public void OnQuitScreenShowAnimationFinished(object obj)
    {
        SetTransition(false);
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_SHOW_ANIMATION_FINISHED, OnQuitScreenShowAnimationFinished);
        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON1_CLICK, QuitMessageYesPressed);
        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON2_CLICK, QuitMessageNoPressed);
    }

    public void OnEnergyMessageHideAnimationFinished(object obj)
    {
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_HIDE_ANIMATION_FINISHED, OnEnergyMessageHideAnimationFinished);
        SetTransition(false);
    }

    public void OnEnergyMessageShowAnimationFinished(object obj)
    {
        SetTransition(false);
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_SHOW_ANIMATION_FINISHED, OnEnergyMessageShowAnimationFinished);
        

        // The wiring follows the type that ShowPopup set in SetScreenState. The full popup maps
        // BUTTON1 to close and BUTTON2 to premium. The not-full popup maps BUTTON1 to the ad,
        // BUTTON2 to premium and the close button to close.
        if (mPopupMessageScript.type == PopupMessageScript.Type.PlusFull)
        {
            Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON1_CLICK, EnergyMessageClose);
            Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON2_CLICK, EnergyMessageGoPremium);
        }
        else if (mPopupMessageScript.type == PopupMessageScript.Type.PlusNotFull)
        {
            Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON1_CLICK, EnergyMessageWatchMovie);
            Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON2_CLICK, EnergyMessageGoPremium);
            Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_CLOSE_BUTTON_CLICK, EnergyMessageClose);
        }
    }

    void OnNotEnoughStarsMessageClose(object obj)
    {
        // The OK button returns to the level screen; the hide-finished handler then clears the
        // transition flag.
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON3_CLICK, OnNotEnoughStarsMessageClose);
        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_HIDE_ANIMATION_FINISHED, OnPopupScreenHideAnimationFinished);
        SetScreenState(OpeningScreenState.LevelSelection);
    }

    void OnSettingShowAnimationFinished(object obj)
    {
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__ON_SETTINGS_SHOW_ANIMATION_FINISHED, OnSettingShowAnimationFinished);
        // The close-settings event is listened for only while the panel is fully shown.
        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__CLOSE_SETTINGS, OnCloseSettings);
        SetTransition(false);
    }

    void OnSettingHideAnimationFinished(object obj)
    {
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__ON_SETTINGS_HIDE_ANIMATION_FINISHED, OnSettingHideAnimationFinished);
        // If the state changed to RateUsBox while the panel was hiding, the rate popup opens now
        // and the flag stays set until it has appeared. The canvas is disabled in both cases.
        if (mCurrentOpeningScreenState == OpeningScreenState.RateUsBox)
        {
            // Opening message prompt for user to rate us
            mPopupMessageScript.ShowPopup(LangScript.getString("PLEASE_RATE_US"), PopupMessageScript.Type.RateUs);
            Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_SHOW_ANIMATION_FINISHED, OnRateScreenShowAnimationFinished);
            SetTransition(true);
        }
        else
        {
            SetTransition(false);
        }
        mSettingsCanvas.enabled = false;        
    }

    void OnCloseSettings(object obj)
    {
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__CLOSE_SETTINGS, OnCloseSettings);
        SetScreenState(OpeningScreenState.WelcomeScreen);
    }

    void EnergyMessageClose(object obj)
    {
        Singleton<AudioManager>.Instance.playClickSound();
        // Unsubscribes the same handlers that OnEnergyMessageShowAnimationFinished subscribed for
        // this popup type, so it relies on the popup type not having changed since then.
        if (mPopupMessageScript.type == PopupMessageScript.Type.PlusFull)
        {
            Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON1_CLICK, EnergyMessageClose);
            Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON2_CLICK, EnergyMessageGoPremium);
        }
        else if (mPopupMessageScript.type == PopupMessageScript.Type.PlusNotFull)
        {
            Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON1_CLICK, EnergyMessageWatchMovie);
            Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON2_CLICK, EnergyMessageGoPremium);
            Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__POPUP_MESSAGE_CLOSE_BUTTON_CLICK, EnergyMessageClose);
        }

        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__POPUP_MESSAGE_HIDE_ANIMATION_FINISHED, OnEnergyMessageHideAnimationFinished);
        SetScreenState(OpeningScreenState.LevelSelection);
    }

    void EnergyMessageGoPremium(object obj)
    {
		Singleton<AnalyticsUtils>.Instance.SendClickAction(AnalyticsUtils.CLICK_GO_PREMIUM);
        // Closes the popup first, then subscribes to the purchase result before starting the
        // purchase, so that the completion event is caught.
        EnergyMessageClose(null);
        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__IN_APP_PURCHASE_COMPLETE, OnInAppPurchaseFinished);
        Singleton<MyIAPManager>.Instance.PurchaseUnlockFullVersion();
    }

    void OnInAppPurchaseFinished(object obj)
    {
        // The event argument is a boxed bool; on success, the full version is unlocked, energy is
        // refilled to the maximum and the data is saved.
        bool success = (bool)obj;
        Singleton<EventManagerScript>.Instance.StopListening(EventManagerScript.EVENT__IN_APP_PURCHASE_COMPLETE, OnInAppPurchaseFinished);

        if (success)
        {
            Singleton<GameManager>.Instance.playerData.general.fullVersionUnlocked = true;
            Singleton<GameManager>.Instance.playerData.energySystem.currentCount = Singleton<GameManager>.Instance.playerData.energySystem.maxCount; // Full some energy if someone was consumed
            Singleton<GameManager>.Instance.SaveData();
        }
    }

    void EnergyMessageWatchMovie(object obj)
    {
		Singleton<AnalyticsUtils>.Instance.SendClickAction(AnalyticsUtils.CLICK_WATCH_MOVIE);

        // With no rewarded video ready, the failure path runs, which only logs and leaves the
        // popup open.
        if (Singleton<AdsManager>.Instance.IsRewardVideoReady())
        {
            Singleton<AdsManager>.Instance.ShowRewardedAd(HandleRewardVideoShowResult);
        }
        else
        {
            HandleRewardVideoShowResult(UnityEngine.Advertisements.ShowResult.Failed);
        }
    }

    public void HandleRewardVideoShowResult(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // Adds exactly the missing lives; for example, max 5 and current 2 adds 3. The
                // popup is then closed.
                Singleton<EnergySystemUtilsScript>.Instance.increaseLives(Singleton<GameManager>.Instance.playerData.energySystem.maxCount - Singleton<GameManager>.Instance.playerData.energySystem.currentCount);
                EnergyMessageClose(null);
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
            // Skipped is treated like Failed: no reward, and the popup stays.
            case UnityEngine.Advertisements.ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    void OnLevelSelected(object obj)
    {
        Singleton<AudioManager>.Instance.playClickSound();

        // obj is a 1-based level number. With 10 levels per world, level 20 gives world 1 and
        // index 9, and 20 % 10 == 0 marks it as the boss cell.
        int levelNumber = (int)obj;
        int worldNumber = (levelNumber - 1) / Constants.NUM_OF_LEVELS_IN_WORLD;
        int levelNumberInWorld = (levelNumber - 1) % Constants.NUM_OF_LEVELS_IN_WORLD;
        bool isBossCell = levelNumber % Constants.NUM_OF_LEVELS_IN_WORLD == 0;

        // minStars is read for every level but compared only when the cell is a boss.
        int minStarsForThisBoss = Singleton<GameManager>.Instance.playerData.worldsInfo[worldNumber].levels[levelNumberInWorld].minStars;
        if (isBossCell && GeneralUtilsScript.GetStarsForWorld(worldNumber) < minStarsForThisBoss)
        {
            mBossMinStarsText = string.Format(LangScript.getString("LEVELS_SCREEN__NOT_ENOUGH_STARS_FOR_BOSS"), minStarsForThisBoss);
            SetScreenState(OpeningScreenState.NotEnoughStarsForBoss);
        }
        else if (!Singleton<GameManager>.Instance.playerData.energySystem.enabled || 
                 Singleton<GameManager>.Instance.playerData.energySystem.currentCount > 0)
        {
            Singleton<GameManager>.Instance.currentWorld = worldNumber;
            Singleton<GameManager>.Instance.currentLevelInWorld = levelNumberInWorld;
            SetScreenState(OpeningScreenState.GoingToGame);
        }
        else
        {
            Debug.Log("User does not have enought energy");
            SetScreenState(OpeningScreenState.AddLives);
        }
    }
    
    public void OnAddLives()
    {
        SetScreenState(OpeningScreenState.AddLives);
    }

    public void OnSettingsShowRateUsBox()
    {
		Singleton<AnalyticsUtils>.Instance.SendClickAction(AnalyticsUtils.CLICK_RATE_US);
        // From settings, rating opens the store page directly without showing the popup.
        OpenRateUsLink();
    }
}
