/*
 * Runs the settings panel. Start finds the version text and the sound and music toggle images by
 * scene-wide name, loads the off sprites from Resources and shows the saved flags from playerData.
 * Each toggle flips its flag, swaps the sprite, plays a click and saves at once. OnAbout plays the
 * about page animation and resets the text panel; a second later Update scrolls the panel upward
 * at 64 units per second. Once the panel passes 1100 the panel waits one more second and closes
 * itself through OnCloseSettings, which also clears the flags that keep the scroll going.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsScript : MonoBehaviour {

    private Text mVersionText;

    private Image mToggleSoundsImage;
    private Image mToggleMusicImage;
    private Sprite mSoundsOnSprite;
    private Sprite mSoundsOffSprite;
    private Sprite mMusicOnSprite;
    private Sprite mMusicOffSprite;

    private GameObject mAboutScrollRect;

    private GameObject mAboutTextPanel;
    /// <summary>
    /// True while Update moves the about text upward. It is set by StartScrolling and cleared by
    /// OnCloseSettings.
    /// </summary>
    private bool mBScrollingText;
    /// <summary>
    /// Marks the about page as open. StartScrolling checks it so that closing within the first
    /// second cancels the scroll.
    /// </summary>
    private bool mBAboutShown;
    /// <summary>
    /// Keeps the close from being scheduled more than once per scroll. PrepareToClose resets it.
    /// </summary>
    private bool bClosing = false;

	void Start () {
	    mVersionText = GameObject.Find("VersionText").GetComponent<Text>();
        mVersionText.text = "Version " + Application.version;
        mToggleSoundsImage = GameObject.Find("ToggleSoundsImage").GetComponent<Image>();
        mToggleMusicImage = GameObject.Find("ToggleMusicImage").GetComponent<Image>();
        // The on sprites are whatever the images show in the scene, so those images must start
        // with their on artwork. Only the off sprites are loaded.
        mSoundsOnSprite = mToggleSoundsImage.sprite;
        mMusicOnSprite = mToggleMusicImage.sprite;
        mSoundsOffSprite = Resources.Load<Sprite>("pause-menu-bt-sounds-off");
        mMusicOffSprite = Resources.Load<Sprite>("pause-menu-bt-music-off");

        mToggleSoundsImage.sprite = Singleton<GameManager>.Instance.playerData.general.soundsEnabled ? mSoundsOnSprite : mSoundsOffSprite;
        mToggleMusicImage.sprite = Singleton<GameManager>.Instance.playerData.general.musicEnabled ? mMusicOnSprite : mMusicOffSprite;

        mAboutTextPanel = GameObject.Find("AboutTextPanel");
	}


    void Update()
    {
        // y grows by deltaTime*64 each frame, about 64 units per second at any frame rate, e.g.
        // about 1.07 per frame at 60 fps.
        if (mBScrollingText)
        {
            ((RectTransform)mAboutTextPanel.transform).anchoredPosition = new Vector2(((RectTransform)mAboutTextPanel.transform).anchoredPosition.x, ((RectTransform)mAboutTextPanel.transform).anchoredPosition.y + Time.deltaTime * 64);
            if (!bClosing)
            {
                // Past 1100 the close is scheduled once. Scrolling goes on during the one-second
                // wait, because only PrepareToClose stops it.
                if (((RectTransform)mAboutTextPanel.transform).anchoredPosition.y > 1100)
                {
                    bClosing = true;
                    Invoke("PrepareToClose", 1.0f);
                }
            }
        }
    }

    public void OnSettingShowAnimationFinished()
    {
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__ON_SETTINGS_SHOW_ANIMATION_FINISHED);
    }

    public void OnSettingHideAnimationFinished()
    {
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__ON_SETTINGS_HIDE_ANIMATION_FINISHED);
    }


    public void OnCloseSettings()
    {
        Singleton<AudioManager>.Instance.playClickSound();
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__CLOSE_SETTINGS);
        // Clearing both flags stops Update's scroll and makes a pending StartScrolling leave it
        // off.
        mBScrollingText = false;
        mBAboutShown = false;
    }

    public void OnToggleSounds()
    {
        // The flag is flipped before the sprite and the click, and SaveData stores each toggle
        // right away.
        Singleton<GameManager>.Instance.playerData.general.soundsEnabled = !Singleton<GameManager>.Instance.playerData.general.soundsEnabled;
        mToggleSoundsImage.sprite = Singleton<GameManager>.Instance.playerData.general.soundsEnabled ? mSoundsOnSprite : mSoundsOffSprite;
        Debug.Log("New sound value: " + Singleton<GameManager>.Instance.playerData.general.soundsEnabled);
        Singleton<AudioManager>.Instance.playClickSound();
        Singleton<GameManager>.Instance.SaveData();
    }

    public void OnToggleMusic()
    {
        Singleton<GameManager>.Instance.playerData.general.musicEnabled = !Singleton<GameManager>.Instance.playerData.general.musicEnabled;
        mToggleMusicImage.sprite = Singleton<GameManager>.Instance.playerData.general.musicEnabled ? mMusicOnSprite : mMusicOffSprite;
        Singleton<AudioManager>.Instance.playClickSound();
        Debug.Log("New music value: " + Singleton<GameManager>.Instance.playerData.general.musicEnabled);

        // Music is started or stopped at once to match the new flag, not only on the next scene.
        if (Singleton<GameManager>.Instance.playerData.general.musicEnabled)
        {
            Singleton<AudioManager>.Instance.playOpeningScreenMusic();
        }
        else
        {
            Singleton<AudioManager>.Instance.stopOpeningScreenMusic();
        }
        Singleton<GameManager>.Instance.SaveData();
    }

    public void OnRestorePurchase()
    {
        Singleton<MyIAPManager>.Instance.RestoreTransactions();
    }

    public void OnAbout()
    {
        Singleton<AnalyticsUtils>.Instance.SendClickAction(AnalyticsUtils.CLICK_ABOUT);
        GetComponent<Animator>().Play("ShowAboutPageAnimation");
        mBAboutShown = true;
        // Scrolling starts one second after the page animation begins, giving the show animation
        // time to play, unless the settings were closed meanwhile.
        Invoke("StartScrolling", 1.0f);

        // The text panel is put back at its starting point on every visit, so the scroll always
        // begins from the same place.
        mAboutTextPanel.transform.localPosition = new Vector2(0, -407);

        // The achievement is sent only while gotIntoAboutPage is false. This class never sets that
        // flag itself.
        if (!Singleton<GameManager>.Instance.playerData.achievements.gotIntoAboutPage)
        {
            Singleton<SocialServicesHelper>.Instance.MarkAchievment(Constants.ACHIEVMENT_INVESTIGATOR, 100.0);
        }
        else
        {
            Debug.Log("Investigator acheivement already reached");
        }
    }

    void StartScrolling()
    {
        // Copies the about flag rather than setting true, so a close within the one-second delay
        // leaves scrolling off.
        mBScrollingText = mBAboutShown;
    }

    void PrepareToClose()
    {
        // Closes through the same path as the close button, then clears bClosing so a later about
        // visit can schedule its own close.
        OnCloseSettings();
        bClosing = false;
    }
}
