/*
 * Decides whether to show the rate-us prompt from player data's rateUsSystem. A yes also restarts
 * the waiting period and saves it, so each true result uses up that show.
 */
using UnityEngine;
using System;


public class RateUsUtilsScript : MonoBehaviour {


	public static bool needToShowRateBox() {
		bool showRateBox = false;

		if (Singleton<GameManager>.Instance.playerData.rateUsSystem.enabled &&
			Singleton<GameManager>.Instance.playerData.rateUsSystem.userPressedYesOnRate == false) { //No need to check if already clicked "yes"
			bool timeCondition;
			bool gamesCondition;

			// The stored ToBinary value is compared with local Now; at least minTimeForShowDays
			// days and at least minGamesForShow games must both have passed.
			DateTime lastRateDate = DateTime.FromBinary(Singleton<GameManager>.Instance.playerData.rateUsSystem.lastTimeShown);
			TimeSpan interval = DateTime.Now.Subtract(lastRateDate);

			timeCondition = (interval.TotalDays >= Singleton<GameManager>.Instance.playerData.rateUsSystem.minTimeForShowDays);
			gamesCondition = (Singleton<GameManager>.Instance.playerData.rateUsSystem.numOfGamesSinceLastShown >= Singleton<GameManager>.Instance.playerData.rateUsSystem.minGamesForShow);
			
			if (timeCondition && gamesCondition) {
				//Reset last show time and num of games played
				Singleton<GameManager>.Instance.playerData.rateUsSystem.lastTimeShown = DateTime.Now.ToBinary();
				Singleton<GameManager>.Instance.playerData.rateUsSystem.numOfGamesSinceLastShown = 0;
				// Persisted before returning, so a call right after a true result fails unless
				// both minimums are zero or less.
				Singleton<GameManager>.Instance.SaveData ();

				Debug.Log ("Yes - we need to show the rate us box");
				showRateBox = true;

			} else {
			Debug.Log ("Don't show the rateus box yet. days passed: " + interval.TotalDays + ", games played: "
			           + Singleton<GameManager>.Instance.playerData.rateUsSystem.numOfGamesSinceLastShown
				+ ", won last game = " + Singleton<GameManager>.Instance.playerData.rateUsSystem.lastGameWon);
			}
		}

		return showRateBox;
	}

}
