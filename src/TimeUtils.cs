/*
 * Formats a second count as zero-padded mm:ss; for example, 65 gives 01:05 and 754 gives 12:34.
 */
using UnityEngine;

public class TimeUtils : MonoBehaviour {

	public static string getTimeText(int timeInSec) {
		int minutes = timeInSec / 60;
		int sec = timeInSec % 60;

		string minuteText = "";
		if (minutes < 10) {
			minuteText = "0" + minutes.ToString();
		} else {
			minuteText = minutes.ToString();
		}

		string secondsText = "";
		if (sec < 10) {
			secondsText = "0" + sec.ToString();
		} else {
			secondsText = sec.ToString();
		} 

		return minuteText + ":" + secondsText;
	}


}
