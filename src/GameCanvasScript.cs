/*
 * Drives the in-game HUD: lives, level name, a star progress bar with three threshold stars, the
 * level timer with its bonus indicator, a broken-glass overlay and a flying star. Start finds
 * child images and texts by name, places the stars along the bar, fills in the data and then
 * subscribes to star, energy, timer-tick and time-added events, whose handlers update the bar and
 * texts. Update moves the flying star toward its resting point and shakes the time-over text while
 * its countdown runs. The remaining public methods are called from elsewhere to swap texts and
 * toggle elements.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameCanvasScript : MonoBehaviour 
{
	#region Members
	private Text mLivesText;
	private Text mNewLivesText;
	private Text mLevelNameText;
	private Text mGameTimerText;
	private Text mTimeItemIndicator;
	private GameObject mTimeOverTextObject;
	private GameObject mGameTimerObject;
	
	private Image mBokenGlassImage;
	private Image mStarImage;
	
	private Image mStar1Image;
	private Image mStar2Image;
	private Image mStar3Image;
	
	private Sprite mStarOnSprite;
	private Sprite mStarOffSprite;
	
	/// <summary>
	/// This is the bar width with no stars collected. The fill grows by 387 units from here, so a
	/// full bar is 70 + 387 = 457.
	/// </summary>
	private const float STARS_PROGRESS_EMPTY_WIDTH = 70.0f;
	private const float STARS_PROGRESS_FULL_WIDTH = 457.0f;
	/// <summary>
	/// This is half of Star1's width. A star lights only once the fill end has passed its x by this
	/// much.
	/// </summary>
	private float mStarHalfWidth;
	private RectTransform mStarsProgressBarRT;
	private float mBarWidth;
	
	private GameObject mHeartGameObject;
	
	/// <summary>
	/// These are the flying star's current and target positions. While they are equal, Update
	/// leaves the star alone.
	/// </summary>
	private Vector2 mCurrentStarPosition;
	private Vector2 mEndStarPosition;

	private ParticleSystem mStarsParticleSystem;

	/// <summary>
	/// Seconds left in the time-over shake. At zero or below the shake stops.
	/// </summary>
	private float mTimeOverIsShownTime;
	#endregion
    #region MonoBehaviour
    // Use this for initialization
    void Start () 
	{
		//star is at the end of empty bar
		mEndStarPosition = new Vector2(0f, gameObject.transform.GetComponent<RectTransform>().rect.size.y * 0.9f/2);
		// Because the star starts at its target, it stays idle until MakeStarCollectAnimation
		// gives it a new start point.
		mCurrentStarPosition = mEndStarPosition;

		// This is looked up by name across the whole scene, not among this canvas's children.
		mStarsParticleSystem = GameObject.Find("StarsParticleSystem").GetComponent<ParticleSystem>();

		// Children are matched by exact object name. An image with none of these names is ignored,
		// and a name that is absent leaves its field null.
		Image[] images = gameObject.GetComponentsInChildren<Image>();
		for (int i=0; i<images.Length;i++)
		{
			if (images[i].name == "BrokenGlassImage")
			{
				mBokenGlassImage = images[i];
			}else if (images[i].name == "StarImage")
			{
				mStarImage = images[i];
				mStarImage.enabled = false;
			}else if (images[i].name == "HeartImage")
			{
				// The heart's parent is kept, so the whole heart group is shown or hidden by the
				// full-version check below.
				mHeartGameObject = images[i].gameObject.transform.parent.gameObject;
			}else if (images[i].name == "StarsBarProgressImage")
			{
				mStarsProgressBarRT = images[i].gameObject.GetComponent<RectTransform>();
			}else if (images[i].name == "Star1Image")
			{
				mStar1Image = images[i];
			}else if (images[i].name == "Star2Image")
			{
				mStar2Image = images[i];
			}else if (images[i].name == "Star3Image")
			{
				mStar3Image = images[i];
			}
		}

		// All three stars are taken to share Star1's width. Star1's starting sprite is treated as
		// the off state for every star.
		mStarHalfWidth = mStar1Image.rectTransform.sizeDelta.x/2;
		mStarOffSprite = mStar1Image.sprite;
		mStarOnSprite = Resources.Load<Sprite>("star-on");

		//set star position
		float barLengthOnGUI = 387.0f;
		// Stars sit at their place value times the 387-unit bar length. For example, a place of
		// 0.5 puts a star at x 193.5.
		float mStar1FinalPos = barLengthOnGUI * AppConfigurationScript.GAME_STAR1_PLACE;
		mStar1Image.rectTransform.anchoredPosition = new Vector2(mStar1FinalPos, mStar1Image.rectTransform.anchoredPosition.y);

		float mStar2FinalPos = barLengthOnGUI * AppConfigurationScript.GAME_STAR2_PLACE;
		mStar2Image.rectTransform.anchoredPosition = new Vector2(mStar2FinalPos, mStar2Image.rectTransform.anchoredPosition.y);

		float mStar3FinalPos = barLengthOnGUI * AppConfigurationScript.GAME_STAR3_PLACE;
		mStar3Image.rectTransform.anchoredPosition = new Vector2(mStar3FinalPos, mStar3Image.rectTransform.anchoredPosition.y);

		Text[] texts = gameObject.GetComponentsInChildren<Text>();
		for (int i=0; i<texts.Length;i++)
		{
			if (texts[i].name == "LivesText")
			{
				mLivesText = texts[i];

			}else if (texts[i].name == "LevelNameText")
			{
				mLevelNameText = texts[i];
			}else if (texts[i].name == "NewLivesText")
			{
				mNewLivesText = texts[i];

			}else if (texts[i].name == "GameTimerText")
			{
				mGameTimerText = texts[i];
				// The timer's parent holds the whole timer widget and starts hidden. A tick or
				// UpdateCanvasData shows it.
				mGameTimerObject = mGameTimerText.transform.parent.gameObject;
				mGameTimerObject.SetActive(false);
			}else if (texts[i].name == "TimeOverText")
			{
				mTimeOverTextObject = texts[i].gameObject;
				mTimeOverTextObject.SetActive(false);
			}else if (texts[i].name == "TimeItemIndicator")
			{
				mTimeItemIndicator = texts[i];
				mTimeItemIndicator.text = string.Empty;
			}
		}

		// The heart is shown only while the full version is not unlocked.
		mHeartGameObject.SetActive(!GameManager.Instance.playerData.general.fullVersionUnlocked);

		// This runs after both lookups because it uses the found texts. NewLivesText then copies
		// the lives count it just set.
		UpdateCanvasData();
		mNewLivesText.text = mLivesText.text;
		mTimeOverIsShownTime = 0;

		//add listeners
		EventManagerScript.Instance.StartListening(EventManagerScript.EVENT__STARS_COUNT_CHANGE, OnStarsCountChanged);
		// Subscribing after all lookups means every handler finds its fields already set.
		EventManagerScript.Instance.StartListening(EventManagerScript.EVENT__ENERGY_SYSTEM__COUNT_CHANGE, OnEnergyChange);
		EventManagerScript.Instance.StartListening(EventManagerScript.EVENT__GAME_TIME_TICK, OnGameTimerTick);
		EventManagerScript.Instance.StartListening(EventManagerScript.EVENT__GAME_TIME_ADDED, OnGameTimeAdded);
    }

	//event
	public void OnStarsCountChanged(System.Object obj)
	{
		// A level with no stars keeps the empty width and hides the fill, which also avoids
		// dividing by zero.
		if (GameManager.Instance.totalLevelNumOfStas > 0)
		{
			// The fill adds the collected share of 387 to the empty width. For example, 3 of 12
			// stars gives 70 + 96.75 = 166.75.
			mBarWidth = STARS_PROGRESS_EMPTY_WIDTH + 387.0f * ((float)GameManager.Instance.currentLevelNumOfStars/GameManager.Instance.totalLevelNumOfStas);
			mStarsProgressBarRT.gameObject.SetActive(true);
		}
		else
		{
			mBarWidth = STARS_PROGRESS_EMPTY_WIDTH;
			mStarsProgressBarRT.gameObject.SetActive(false);
		}

		mStarsProgressBarRT.sizeDelta = new Vector2(mBarWidth, mStarsProgressBarRT.sizeDelta.y);

		//star1 change
		if (mStar1Image.sprite == mStarOffSprite)
		{
			// Each star is checked against the current width, so it lights when reached and turns
			// off again if the count drops. Effects play only while the game is running, so
			// changes in other states light stars silently.
			if (mBarWidth - mStarHalfWidth >= mStar1Image.rectTransform.anchoredPosition.x)
			{
				mStar1Image.sprite = mStarOnSprite;
				if (GameManager.Instance.gameState == GameManager.GameState.GameRunning)
				{
					//play particle effect
					mStarsParticleSystem.Play();
					//play sound
					AudioManager.Instance.playStarsSound();
				}
				
			}
		}
		else if (mStar1Image.sprite == mStarOnSprite)
		{
			if (mBarWidth - mStarHalfWidth < mStar1Image.rectTransform.anchoredPosition.x)
			{
				mStar1Image.sprite = mStarOffSprite;
			}
		}

		//star 2 change
		if (mStar2Image.sprite == mStarOffSprite)
		{
			// Stars 2 and 3 need 40 more units of fill than star 1 before they light.
			if (mBarWidth - mStarHalfWidth - 40 >= mStar2Image.rectTransform.anchoredPosition.x)
			{
				mStar2Image.sprite = mStarOnSprite;
				if (GameManager.Instance.gameState == GameManager.GameState.GameRunning)
				{
					//play particle effect
					mStarsParticleSystem.Play();
					//play sound
					AudioManager.Instance.playStarsSound();
				}
				
			}
		}
		else if (mStar2Image.sprite == mStarOnSprite)
		{
			if (mBarWidth - mStarHalfWidth - 40 < mStar2Image.rectTransform.anchoredPosition.x)
			{
				mStar2Image.sprite = mStarOffSprite;
			}
		}
		
		//star 3 change
		if (mStar3Image.sprite == mStarOffSprite)
		{
			if (mBarWidth - mStarHalfWidth - 40 >= mStar3Image.rectTransform.anchoredPosition.x)
			{
				mStar3Image.sprite = mStarOnSprite;
				if (GameManager.Instance.gameState == GameManager.GameState.GameRunning)
				{
					//play particle effect
					mStarsParticleSystem.Play();
					//play sound
					AudioManager.Instance.playStarsSound();
				}
				
			}
		}
		else if (mStar3Image.sprite == mStarOnSprite)
		{
			if (mBarWidth - mStarHalfWidth - 40 < mStar3Image.rectTransform.anchoredPosition.x)
			{
				mStar3Image.sprite = mStarOffSprite;
			}
		}
	}

	public void OnEnergyChange(System.Object obj)
	{
        UpdateCanvasData();
    }

    public void OnGameTimerTick(System.Object obj)
    {
        // The payload must be a boxed int of seconds. A tick also reveals the timer if it was
        // hidden.
        int seconds = (int)obj;
        if (!mGameTimerObject.activeSelf)
        {
        	mGameTimerObject.SetActive(true);
        }
        mGameTimerText.text = GeneralUtilsScript.GetSecondsInTimeFormat(seconds);
    }

    public void OnGameTimeAdded(System.Object obj)
    {
    	// The payload is an int array. Index 0 is the time shown on the timer, and index 1 is the
    	// added amount, shown as, for example, "+10".
    	int[] seconds = (int[])obj;
   		mTimeItemIndicator.text = "+" + seconds[1];
        if (!mGameTimerObject.activeSelf)
        {
            mGameTimerObject.SetActive(true);
        }
        mGameTimerText.text = GeneralUtilsScript.GetSecondsInTimeFormat(seconds[0]);
    }

    // Update is called once per frame
    void Update () 
	{
		if (mCurrentStarPosition != mEndStarPosition)
		{
			// A Lerp factor of 10 times deltaTime covers about a sixth of the remaining gap per
			// frame at 60 fps. Once the star is within 10 units it snaps to the end and is hidden.
			mCurrentStarPosition = Vector2.Lerp(mCurrentStarPosition, mEndStarPosition, 
			                                    10f * Time.deltaTime);
			mStarImage.transform.localPosition = mCurrentStarPosition;

			if (Vector2.Distance(mCurrentStarPosition, mEndStarPosition) < 10f)
			{
                mStarImage.enabled = false;
				mCurrentStarPosition = mEndStarPosition;
			}
		}

		if (mTimeOverIsShownTime > 0)
		{
			mTimeOverIsShownTime -= Time.deltaTime;
			// The int overload of Random.Range excludes the max, so the angle is -2, -1, 0 or 1.
			// The last angle stays when the countdown ends.
			float shakeAngle = Random.Range(-2, 2);
			mTimeOverTextObject.transform.rotation = Quaternion.Euler(0, 0, shakeAngle);
		}
    }

    public void UpdateCanvasData()
    {
        //set canvas data
		if (mLivesText != null)
		{
			// The null checks let this run before Start has found these components.
			mLivesText.text = GameManager.Instance.playerData.energySystem.currentCount.ToString();
		}

		if (mStar1Image != null)
		{
			// The star row is hidden on the last level of a world. For example, with 10 levels per
			// world that is level 9.
			bool boss = (GameManager.Instance.currentLevelInWorld == Constants.NUM_OF_LEVELS_IN_WORLD - 1);
			mStar1Image.transform.parent.gameObject.SetActive(!boss);
		}

		if (mGameTimerText != null)
		{
			// The timer widget is visible only for levels with a positive time limit.
			mGameTimerObject.SetActive(GameManager.Instance.currentLevelData.timeLimit > 0);
		}
	}

	public void OnShowHeartLooseAnimationStart()
	{
		mNewLivesText.text = GameManager.Instance.playerData.energySystem.currentCount.ToString();
		// The main text shows one more than the current count while NewLivesText shows the count
		// itself, so the loss can be animated. The finish handler then restores the real value.
		mLivesText.text = (GameManager.Instance.playerData.energySystem.currentCount + 1).ToString();
	}

	public void OnShowHeartLooseAnimationFinish()
	{
		mLivesText.text = GameManager.Instance.playerData.energySystem.currentCount.ToString();
	}

	public void OnShowLevelNameAnimationStarted()
	{
		// The number shown is the absolute index plus one, so index 0 appears as the localized
		// level label followed by 1.
		mLevelNameText.text = LangScript.getString("GAME_SCREEN__LEVEL") + " " + (GameManager.Instance.absoluteLevelIndex + 1).ToString();
	}

	public void OnShowLevelAnimationFinished()
	{
		GameManager.Instance.OnShowLevelNameAnimationFinished();
	}

	public void OnShowLevelNameAnimationFinished()
	{

	}

	public void OnLifeDecreaseStartAnimation()
	{

	}

	public void OnTimeItemAnimationFinished()
	{
		mTimeItemIndicator.text = string.Empty;
	}

	public void ShowBrokenGlassImage(bool bShow)
	{
		mBokenGlassImage.enabled = bShow;
	}

	public void MakeStarCollectAnimation(GameObject starGameObject)
	{
		// WorldToViewportPoint gives 0 to 1 screen coordinates, which become the star's start
		// point. Since this now differs from the end point, Update begins moving it.
		mCurrentStarPosition = Camera.main.WorldToViewportPoint(starGameObject.transform.position);
        mStarImage.enabled = true;
    }

    public void ShowTimeOverText()
    {
    	mTimeOverTextObject.SetActive(true);
    	// The shake lasts 1.1 seconds. The text stays visible until HideTimeOverText.
    	mTimeOverIsShownTime = 1.1f;
    }

    public void HideTimeOverText()
    {
    	mTimeOverTextObject.SetActive(false);
    }

	#endregion
}
