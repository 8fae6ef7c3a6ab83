/*
 * Shows one level box in the selection grid: its number and earned stars, or for a boss box the
 * world stars still required. The box is interactive only once its level has been started. Start
 * finds child texts and images by name, then reapplies the stored index, so setParams may be
 * called before or after Start. Clicking a started level raises the level-selected event with its
 * index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelBoxScript : MonoBehaviour, IPointerClickHandler {

	/// <summary>
	/// This is a 1-based index across all worlds. It is stored so it can be applied once Start has
	/// found the children.
	/// </summary>
	private int mPendingLevelIndex = 1;

	private Text mLevelText;

	private Image mStar1;
	private Image mStar2;
	private Image mStar3;
	
	private Button button;

	private PlayerDataVO.LevelInfo mLevelInfo;

	private Image mBossLockImage;
	private Image mBossStarImage;
	private Text mBoxMinStarsText;

	// Use this for initialization
	void Start () 
	{
		Text[] texts = this.GetComponentsInChildren<Text>();
		for (int i=0; i<texts.Length;i++)
		{
			if (texts[i].name == "LevelText")
			{
				mLevelText = texts[i];
			}
			else if (texts[i].name == "MinStarsText")
			{
				mBoxMinStarsText = texts[i];
			}
		}

		Image[] images = this.GetComponentsInChildren<Image>();
		for (int i=0; i<images.Length;i++)
		{
			if (images[i].name == "Start1Image")
			{
				mStar1 = images[i];
			}
			else if (images[i].name == "Start2Image")
			{
				mStar2 = images[i];
			}
			else if (images[i].name == "Start3Image")
			{
				mStar3 = images[i];
			}else if (images[i].name == "LockImage")
			{
				mBossLockImage = images[i];
			}else if (images[i].name == "StarImage")
			{
				mBossStarImage = images[i];
			}
		}

		button = GetComponentInChildren<Button>();

		// This reapplies an index set before the references existed, or level 1 if none was set.
		setParams(mPendingLevelIndex);
	}
	
	public void setParams(int levelIndex)
	{
		mPendingLevelIndex = levelIndex;

		//get data
		int worldIndex = (mPendingLevelIndex - 1) / Constants.NUM_OF_LEVELS_IN_WORLD;
		// The 1-based index is split into world and level. For example, with 10 levels per world,
		// index 13 gives world 1, level 2.
		int levelIndexInWorld = (mPendingLevelIndex - 1) % Constants.NUM_OF_LEVELS_IN_WORLD;
		mLevelInfo = GameManager.Instance.playerData.worldsInfo[worldIndex].levels[levelIndexInWorld];

		// A box with a LevelText is a normal level. A box with a MinStarsText instead is a boss
		// box.
		if (mLevelText != null)
		{
			mLevelText.text = mPendingLevelIndex.ToString();
			mStar3.enabled = mLevelInfo.numOfStars >= 3;
			mStar2.enabled = mLevelInfo.numOfStars >= 2;
			mStar1.enabled = mLevelInfo.numOfStars >= 1;
		}
		else if (mBoxMinStarsText != null)
		{
			//if we don't need stars - hide all additional text
			if (mLevelInfo.minStars == 0)
			{
				mBoxMinStarsText.text = string.Empty;
				mBossStarImage.enabled = false;
				mBossLockImage.enabled = false;
			}
			else //otherwise calculate stars for current world 
			{
				int worldStars = GeneralUtilsScript.GetStarsForWorld(worldIndex);

				if (worldStars >= mLevelInfo.minStars)
				{
					mBoxMinStarsText.text = string.Empty;
					mBossLockImage.enabled = false;
					mBossStarImage.enabled = false;
				}
				else
				{
					// While locked, the text shows progress such as 7/15, and the lock and star
					// images keep their current state.
					mBoxMinStarsText.text = worldStars.ToString() + "/" +  mLevelInfo.minStars.ToString();
				}
			}
		}

		if (button != null)
		{
			// The button can be pressed only after the level has been started.
			button.interactable = mLevelInfo.started;
		}

	}

	public void OnPointerClick (PointerEventData eventData)
	{
		//check if level is open
		if (mLevelInfo != null && mLevelInfo.started)
		{
			// mLevelInfo stays null until setParams runs, so earlier clicks do nothing.
			EventManagerScript.Instance.TriggerEvent(EventManagerScript.EVENT__LEVEL_SELECTED, mPendingLevelIndex);
		}
	}
}
