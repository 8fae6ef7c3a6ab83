/*
 * Wraps the Unity Ads "rewardedVideo" placement: one method reports whether it is ready, and the
 * other shows it and passes the caller's callback through ShowOptions.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : Singleton<AdsManager>
{
    protected AdsManager() { }

    public bool IsRewardVideoReady()
    {
        return Advertisement.IsReady("rewardedVideo");
    }

    public void ShowRewardedAd(Action<ShowResult> resultCallbackFunc)
    {
        // If the ad isn't ready, nothing is shown and the callback is never called.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = resultCallbackFunc;
            Advertisement.Show("rewardedVideo", options);
        }
    }
}
