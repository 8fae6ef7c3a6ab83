/*
 * Runs a horizontally swipeable world picker. At start it builds one world panel and one dot
 * toggle per world, spaces the panels a canvas width apart, and jumps the scroll panel to the
 * world holding the highest reached level. Each frame it finds the world closest to a center
 * marker and updates the title. When the user is not dragging, it eases the panel onto that world.
 * The same offset turns a 3D background and counter-turns its towers. Energy events refresh the
 * counter and timer texts, and a purchase event can hide the heart object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelsSelectionScript : MonoBehaviour {

	private RectTransform mWorldsSelectionCanvas;
	private RectTransform mWorldsScrollPanelRT;
	private RectTransform[] worlds;
	private RectTransform centerRT;
	/// <summary>
	/// Per-world absolute horizontal distance from the center marker, refilled every frame;
	/// distanceNotABS below keeps the sign.
	/// </summary>
	public float[] distance;
	public float[] distanceNotABS;
	
	/// <summary>
	/// Starts at -1 so the very first Update always writes the world name.
	/// </summary>
	private int mLastMinDistanceWorldIndex = -1;
	
	private bool dragging = false;
	/// <summary>
	/// worldsDistance is panel spacing in anchored units and sets the scroll target;
	/// worldsDistanceForBK is the world-space spacing used to scale the background angle.
	/// </summary>
	private int worldsDistance;
	private int worldsDistanceForBK;
	private Toggle[] mDotsArray;
	private int mSelectedWorld;
	
	private GameObject m3DBackground;
	private GameObject mTowers;
	private Text mEnergyCountText;
	private Text mTimeText;

	private GameObject mHeartGameObject;
	
	/// <summary>
	/// Smoothed background yaw that trails the requested angle.
	/// </summary>
	private float mDelayedAngle;
	
	private Text mLevelNameText;
	
	private string[] mWorldsNames;
	
	// Use this for initialization
	void Start () 
	{
		m3DBackground = GameObject.Find("3DBackground");
		
		RectTransform[] rectTransforms = gameObject.GetComponentsInChildren<RectTransform>();
		
		for (int i=0 ; i<rectTransforms.Length ; i++)
		{
			if (rectTransforms[i].name == "WorldsScrollPanel")
			{
				mWorldsScrollPanelRT = rectTransforms[i];
			}
			
			else if (rectTransforms[i].name == "CenterReference")
			{
				centerRT = rectTransforms[i];
			}
			
			else if (rectTransforms[i].name == "LevelSelectionCanvas")
			{
				mWorldsSelectionCanvas = rectTransforms[i];
			}
		}

		Image[] images = gameObject.GetComponentsInChildren<Image>();
		for (int i=0 ; i<images.Length ; i++)
		{
			if (images[i].name == "HeartImage")
			{
				mHeartGameObject = images[i].gameObject.transform.parent.gameObject;
			}
		}

		Text[] texts = gameObject.GetComponentsInChildren<Text>();
		
		for (int i=0; i<texts.Length ; i++)
		{
			if (texts[i].name == "EnergyCount")
			{
				mEnergyCountText = texts[i];
			}

			else if(texts[i].name == "TimerText")
			{
				mTimeText = texts[i];
			}

			else if (texts[i].name == "LevelNameText")
			{
				mLevelNameText = texts[i];
			}
		}

		// The heart object is shown only while the full version is not unlocked.
		mHeartGameObject.SetActive(!GameManager.Instance.playerData.general.fullVersionUnlocked);

		worlds = new RectTransform[Constants.NUM_OF_WORLDS];
		
		for (int i=0 ; i< worlds.Length ; i++)
		{
			worlds[i] = (Instantiate(Resources.Load("UI/WorldSelectionUI"), 
					Vector3.zero, 
					Quaternion.identity) as GameObject).GetComponent<RectTransform>();

			worlds[i].SetParent(mWorldsScrollPanelRT, false);
			
			// Shifts world i right by i scaled canvas widths; with width 800 and scale 1, world 2
			// lands at x = 1600.
			worlds[i].transform.Translate(Vector2.right * mWorldsSelectionCanvas.rect.width * mWorldsSelectionCanvas.transform.localScale.x * i);

			worlds[i].GetComponentInChildren<LevelSelectionScript>().Initialize(mWorldsSelectionCanvas.rect, i);
		}
		
		distance = new float[Constants.NUM_OF_WORLDS];
		distanceNotABS = new float[Constants.NUM_OF_WORLDS];
		
		// Reads worlds[1], so at least two worlds are required.
		worldsDistance = (int)Mathf.Abs(worlds[1].GetComponent<RectTransform>().anchoredPosition.x - worlds[0].GetComponent<RectTransform>().anchoredPosition.x);
		worldsDistanceForBK = (int)(worlds[1].transform.position.x - worlds[0].transform.position.x);

		GameObject dotsPanel = GameObject.Find("DotsPanel");
		mDotsArray = new Toggle[Constants.NUM_OF_WORLDS];
		for (int i=0 ; i<worlds.Length ; i++)
		{
			GameObject dot = Instantiate (Resources.Load("UI/DotToggleButton"), Vector3.zero, Quaternion.identity) as GameObject;
			dot.transform.SetParent(dotsPanel.transform, false);
			Toggle dotToggle = dot.GetComponent<Toggle>();
			mDotsArray[i] = dotToggle;
		}
		
		mSelectedWorld = 0;
		mDotsArray[mSelectedWorld].isOn = true;

		mTowers = GameObject.Find("Towers");

		EventManagerScript.Instance.StartListening(EventManagerScript.EVENT__ENERGY_SYSTEM__TIME_CHANGE, OnEnergyChange);
		EventManagerScript.Instance.StartListening(EventManagerScript.EVENT__ENERGY_SYSTEM__COUNT_CHANGE, OnEnergyChange);
		EventManagerScript.Instance.StartListening(EventManagerScript.EVENT__IN_APP_PURCHASE_COMPLETE, OnInAppPurchaseFinished);

		// Fills the energy texts once before any event arrives.
		OnEnergyChange(null);

		// The names list is indexed by world index in Update, so it needs at least NUM_OF_WORLDS
		// comma-separated entries.
		mWorldsNames = LangScript.getString("LEVELS_SCREEN__WORLDS_NAMES").Split(',');
		
		int highestReachedLevelIndex = GeneralUtilsScript.GetHighestReachedLevelIndex();
		// Integer division maps a level to its world; for example, level 23 with 10 levels per
		// world gives world 2, so the panel starts at x = -2 * worldsDistance.
		int highestReachedWorldIndex = highestReachedLevelIndex/Constants.NUM_OF_LEVELS_IN_WORLD;
		Debug.Log("highestReachedWorldIndex: " + highestReachedWorldIndex);
		mWorldsScrollPanelRT.anchoredPosition = new Vector2(highestReachedWorldIndex * worldsDistance * (-1), mWorldsScrollPanelRT.anchoredPosition.y);
	}
	
	// Update is called once per frame
	void Update () 
	{
		int minDistanceWorldIndex = 0;
		for (int i=0 ; i<Constants.NUM_OF_WORLDS ; i++)
		{
			distanceNotABS[i] = centerRT.transform.position.x - worlds[i].transform.position.x;
			distance[i] = Mathf.Abs(distanceNotABS[i]);
		}
		
		float minDistance = Mathf.Min(distance);
		
		// On equal distances the last matching index wins, because the loop keeps overwriting.
		for (int i=0 ; i<Constants.NUM_OF_WORLDS ; i++)
		{
			if (minDistance == distance[i])
			{
				minDistanceWorldIndex = i;
			}
		}
		
		if (mLastMinDistanceWorldIndex != minDistanceWorldIndex)
		{
			Debug.Log("Change world");
			mLevelNameText.text = mWorldsNames[minDistanceWorldIndex];
		}
		
		mLastMinDistanceWorldIndex = minDistanceWorldIndex;
		
		if ( ! dragging )
		{
			// The dots change only once a world has settled within 10 units of the center and
			// differs from the current selection.
			if ( (minDistance < 10) && minDistanceWorldIndex != mSelectedWorld)
			{
				SelectedWorld(minDistanceWorldIndex);
				mDuringWorldChangeTransaction = false;
				Debug.Log("Finished transaction");
			}
			
			// Moving the panel left by index * spacing brings that world to the center marker.
			LerpToWorld(minDistanceWorldIndex * -worldsDistance);
		}

		// Each world is worth 90 degrees, plus the fraction of spacing it is still off-center,
		// plus a fixed 10; a centered world 1 gives 100.
		float requestedAngle = minDistanceWorldIndex * 90 + distanceNotABS[minDistanceWorldIndex] * 90 / worldsDistanceForBK + 10;
		// LerpAngle takes the short way around 360 while closing the gap at a rate of deltaTime *
		// 10.
		mDelayedAngle = Mathf.LerpAngle(mDelayedAngle, requestedAngle, Time.deltaTime * 10);
		
		// The title slides opposite to the offset at 8 times its size.
		mLevelNameText.transform.localPosition = new Vector2(-distanceNotABS[minDistanceWorldIndex] * 8, mLevelNameText.transform.localPosition.y);
		m3DBackground.transform.localEulerAngles = new Vector3(m3DBackground.transform.localEulerAngles.x, mDelayedAngle, m3DBackground.transform.localEulerAngles.z);
		
		for (int i=0 ; i<mTowers.transform.childCount ; i++)
		{
			// Towers get the negated yaw so they cancel the background's turn.
			mTowers.transform.GetChild(i).localEulerAngles = new Vector3(mTowers.transform.GetChild(i).localEulerAngles.x, - mDelayedAngle, mTowers.transform.GetChild(i).localEulerAngles.z);
		}

	}
	
	private bool mDuringWorldChangeTransaction;
	private void LerpToWorld(int position)
	{
		// Exponential easing: each frame covers deltaTime * 10 of the remaining gap, about one
		// sixth at 60 fps.
		float newPosition = Mathf.Lerp(mWorldsScrollPanelRT.anchoredPosition.x, position, Time.deltaTime * 10);
		Vector2 goalPosition = new Vector2(newPosition, mWorldsScrollPanelRT.anchoredPosition.y);
		mWorldsScrollPanelRT.anchoredPosition = goalPosition;
	}
	
	private void SelectedWorld(int newWorldIndex)
	{
		for (int i=0 ; i< worlds.Length ; i++)
		{
			// Leaves exactly one dot on.
			mDotsArray[i].isOn = (i == newWorldIndex);
		}
		
		mSelectedWorld = newWorldIndex;
	}
	
	private float startDragTime;
	private float xStartDrag;
	public void StartDrag()
	{
		dragging = true;
		startDragTime = Time.time;
		// Records the drag's start time and panel position for EndDrag.
		xStartDrag = mWorldsScrollPanelRT.anchoredPosition.x;
	}
	
	public void EndDrag()
	{
		dragging = false;
		
		mDuringWorldChangeTransaction = true;
		float deltaTime = Time.time - startDragTime;
		float deltaDrag = mWorldsScrollPanelRT.anchoredPosition.x - xStartDrag;
		// Divides by the squared duration; a drag of -300 over 0.5 s gives -1200, so the panel is
		// nudged a further -12 before easing resumes.
		float velocity = deltaDrag / (deltaTime * deltaTime);
		mWorldsScrollPanelRT.anchoredPosition = new Vector2(mWorldsScrollPanelRT.anchoredPosition.x + velocity/100, mWorldsScrollPanelRT.anchoredPosition.y);
		Debug.Log("moment: " + velocity);
	}
	
	public void OnShowAnimationFinished ()
	{
		// Looks up the opening scene object by name on each call.
		GameObject openingObject = GameObject.Find ("OpeningScreensScene");
		OpneningScreensScript openingScreenScrip = openingObject.GetComponent<OpneningScreensScript> ();
		openingScreenScrip.OnLevelScreenShowAnimationFinished();
	}
	
	public void OnBackToWelcomeScreenAnimationFinished ()
	{
		GameObject openingObject = GameObject.Find ("OpeningScreensScene");
		OpneningScreensScript openingScreenScrip = openingObject.GetComponent<OpneningScreensScript> ();
		openingScreenScrip.OnLevelScreenBackToWelcomeAnimationFinished();
	}

	public void OnEnergyChange(object obj)
	{
		string timerText = TimeUtils.getTimeText((int)EnergySystemUtilsScript.getNumOfSecondsToNextGrant());

		// Once the count reaches the maximum, the countdown is replaced by the localized full
		// text.
		if (GameManager.Instance.playerData.energySystem.currentCount >= GameManager.Instance.playerData.energySystem.maxCount)
		{
			timerText = LangScript.getString("LEVELS_SCREEN__FULL");
		}

		mEnergyCountText.text = GameManager.Instance.playerData.energySystem.currentCount.ToString();
		mTimeText.text = timerText;
	}

	private void OnInAppPurchaseFinished(object obj)
	{
		// The payload must be a boxed bool. Listening stops after the first purchase event,
		// whatever its result.
		bool wasEnergyInAppCompleted = (bool)obj;
		EventManagerScript.Instance.StopListening(EventManagerScript.EVENT__IN_APP_PURCHASE_COMPLETE, OnInAppPurchaseFinished);

		if (wasEnergyInAppCompleted)
		{
			mHeartGameObject.SetActive(false);
		}
	}
}
