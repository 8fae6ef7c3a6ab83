/*
 * Wraps Unity's Social API for sign-in, leaderboards and achievements. Every action except SignIn
 * silently does nothing unless the local user is authenticated, so sign-in must succeed first.
 * Results arrive through callbacks. SignIn forwards its outcome to EventManagerScript as an event.
 * A successful achievement report sets the matching flag in GameManager's player data and saves
 * it.
 */
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine;
using System.Security.Cryptography;

using UnityEngine.Advertisements;

public class SocialServicesHelper : Singleton<SocialServicesHelper>
{

    #region Public functions
    /// <summary>
    /// Login to social services and call event upon success/fail
    /// run that after start
    /// </summary>
    public void SignIn()
    {
        if (!Social.localUser.authenticated)
        {
            // Authenticate completes asynchronously, and the response event fires from its
            // callback with the success flag; it fires only on this path, so nothing is sent when
            // the user was already authenticated.
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    Debug.Log("You've successfully logged in.");                    
                }
                else
                {
                    Debug.Log("Login failed for some reason.");                    
                }

                //Send result to manager
                Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__TO_SIGNIN_TO_SOCIAL_SERVICES_RESPONSE, success);
            });
        } else {
            Debug.Log ("User already authenticated.");
        }
    }

    /// <summary>
    /// Determines whether this instance is authenticated.
    /// </summary>
    /// <returns><c>true</c> if this instance is authenticated; otherwise, <c>false</c>.</returns>
    public bool IsAuthenticated() {
        return Social.localUser.authenticated;
    }
    #endregion

    #region Leaderboard and achievements

    /// <summary>
    /// Shows the leaderboard.
    /// </summary>
    public void ShowLeaderboard()
    {
        if (Social.localUser.authenticated)
        {
			// When unauthenticated, nothing is shown and the caller is not told.
			Social.ShowLeaderboardUI();
        }
    }

    /// <summary>
    /// Shows the achievements.
    /// </summary>
    public void ShowAchievements()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();            
        }
    }

    /// <summary>
    /// Updates the leaderboard (stars). - global one.
    /// </summary>
	public void UpdateLeaderboardData(int startsCollected) {

		if (Social.localUser.authenticated) {
            // Reports the count as the score on the one leaderboard id from Constants; only a
            // failure is logged.
            Social.ReportScore(startsCollected, Constants.LEADERBOARD_STARS_COLLECTED__ID, (bool success) => {
                if (!success) {
                    Debug.Log("Error updating stars collected leaderboard");
                }   
            });
        }
	}

    /// <summary>
    /// Marks a specific achievement progress.
    /// </summary>
    /// <param name="achievmentId">Achievment identifier.</param>
    /// <param name="progress">Progress.</param>
    public void MarkAchievment(string achievmentId, double progress)
    {
        if (Social.localUser.authenticated) {
            Debug.Log("Trying to send achievment (" + achievmentId + ")");
            // Flags change only inside the success callback, so a failed report leaves player data
            // untouched.
            Social.ReportProgress(achievmentId, progress, (bool success) => {
                if (success) {
                    Debug.Log("Achievent reached: " + achievmentId + ", progress: " + progress);
                    if (achievmentId == Constants.ACHIEVMENT_INVESTIGATOR) {
                        Singleton<GameManager>.Instance.playerData.achievements.gotIntoAboutPage = true;
                    } else if (achievmentId == Constants.ACHIEVMENT_SUPER_DRAGON__ID) {
                        Singleton<GameManager>.Instance.playerData.achievements.reachedLevel60 = true;
                    } else if (achievmentId == Constants.ACHIEVMENT_WITHOUT_A_SCRATCH__ID) {
                        Singleton<GameManager>.Instance.playerData.achievements.completeLevel27WithoutScratch = true;
                    } else if (achievmentId == Constants.ACHIEVMENT_ALL_STAR__ID) {
                        Singleton<GameManager>.Instance.playerData.achievements.allStar = true;
                    } else if (achievmentId == Constants.ACHIEVMENT_EXPLOSION_MASTER__ID && progress >= 50d) {
                        Singleton<GameManager>.Instance.playerData.achievements.explodeWithShield = true;
                    }

                    // Saves after every successful report, even when the id matches none of the
                    // flags above.
                    Singleton<GameManager>.Instance.SaveData();
                } else {
                    Debug.Log("Error updating achievment (" + achievmentId + ")");
                }
                
            });
        } else {
            Debug.Log("Not authenticated");
        }        
    }
    #endregion

}
