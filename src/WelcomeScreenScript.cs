/*
 * Sets up the welcome screen's social-service buttons and forwards its animation callbacks. Start
 * finds the buttons by object name and shows either the sign-in button or the achievement and
 * leaderboard buttons, depending on whether SocialServicesHelper reports an authenticated user. It
 * always hides the Game Center button and subscribes to the sign-in response event. A successful
 * response swaps the buttons and a failed one leaves them as they are. Button presses send an
 * analytics click and then call SocialServicesHelper, and the animation callbacks are passed to
 * the OpneningScreensScript found by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class WelcomeScreenScript : MonoBehaviour {

    private GameObject mGooglePlayButton;
    private GameObject mGameCenterButton;
    private GameObject mGoogleAchievementButton;
    private GameObject mGoogleLeaderboardButton;

    private Animator mWelcomeScreenAnimator;

	void Start () {

        // Buttons are matched by exact object name. All four must be found, since both branches
        // below call SetActive on them.
        Button[] buttons = gameObject.GetComponentsInChildren<Button>();
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].name == "GooglePlayButton")
            {
                mGooglePlayButton = buttons[i].gameObject;
            }
            else if (buttons[i].name == "GameCenterButton")
            {
                mGameCenterButton = buttons[i].gameObject;
            }
            else if (buttons[i].name == "GooglePlayAchievementButton")
            {
                mGoogleAchievementButton = buttons[i].gameObject;
            }
            else if (buttons[i].name == "GooglePlayLeaderboardButton")
            {
                mGoogleLeaderboardButton = buttons[i].gameObject;
            }
        }

        mWelcomeScreenAnimator = GetComponent<Animator>();

        if (Singleton<SocialServicesHelper>.Instance.IsAuthenticated())
        {
            Debug.Log("Already authenticated to services");
            mGooglePlayButton.SetActive(false);
            mGoogleAchievementButton.SetActive(true);
            mGoogleLeaderboardButton.SetActive(true);
        }
        else
        {
            Debug.Log("Not authenticated to services");
            mGooglePlayButton.SetActive(true);
            mGoogleAchievementButton.SetActive(false);
            mGoogleLeaderboardButton.SetActive(false);
        }
        // The Game Center button is hidden in both cases, so no path here shows it.
        mGameCenterButton.SetActive(false);


        // Sign-in is asynchronous, so button state after pressing sign-in changes only when this
        // event arrives.
        Singleton<EventManagerScript>.Instance.StartListening(EventManagerScript.EVENT__TO_SIGNIN_TO_SOCIAL_SERVICES_RESPONSE, OnSigninToSocialResponse);
	}

    private void OnSigninToSocialResponse(object obj)
    {
        // The event payload must be a boolean; any other object makes this cast throw.
        bool bSuccess = (bool)obj;
        if (bSuccess)
        {
            mGooglePlayButton.SetActive(false);
            mGoogleAchievementButton.SetActive(true);
            mGoogleLeaderboardButton.SetActive(true);
        }
        else
        {
        }
    }

    public void OnShowAnimationFinished()
    {
        // The opening scene object is looked up by name on each call. If it is missing, Find
        // returns null and the next line throws.
        GameObject openingObject = GameObject.Find("OpeningScreensScene");
        OpneningScreensScript openingScreenScript = openingObject.GetComponent<OpneningScreensScript>();
        openingScreenScript.OnShowWelcomeScreenAnimationFinished();
    }

    /// <summary>
    /// Forwards the end of the hide animation to the opening screens script, as the show callback
    /// above does.
    /// </summary>
    public void OnHideAnimationFinished()
    {
        GameObject openingObject = GameObject.Find("OpeningScreensScene");
        OpneningScreensScript openingScreenScript = openingObject.GetComponent<OpneningScreensScript>();
        openingScreenScript.OnOpeningScreenAnimationFinished();
    }

    /// <summary>
    /// The analytics click is sent before sign-in starts. The result arrives later through
    /// OnSigninToSocialResponse.
    /// </summary>
    public void OnGooglePlayButtonPressed()
    {
        Singleton<AnalyticsUtils>.Instance.SendClickAction(AnalyticsUtils.CLICK_SOCIAL_LOGIN);
        Singleton<SocialServicesHelper>.Instance.SignIn();       
    }

    public void OnGoogleAchievementButtonPressed()
    {
        Singleton<AnalyticsUtils>.Instance.SendClickAction(AnalyticsUtils.CLICK_SOCIAL_ACHIEVEMETNS);
        Singleton<SocialServicesHelper>.Instance.ShowAchievements();
    }

    public void OnGoogleLeaderboardButtonPressed()
    {
        Singleton<AnalyticsUtils>.Instance.SendClickAction(AnalyticsUtils.CLICK_SOCIAL_LEADERBOARD);
        Singleton<SocialServicesHelper>.Instance.ShowLeaderboard();
    }
}
