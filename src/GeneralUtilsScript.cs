/*
 * Stateless static helpers that read GameManager's singleton data on each call. They look up a
 * level's JSON node and query stars and progress in the player's worldsInfo. They also toggle
 * screen sleep, read typed values from XML elements with a fallback default, and format seconds as
 * minutes:seconds.
 */
using UnityEngine;
using System.Xml;
using SimpleJSON;

public class GeneralUtilsScript : MonoBehaviour {



	public static JSONNode GetLevelNode(int levelId) {

		JSONNode levelNode = null;
		// Linear scan over levelsDefinition["levels"]; the first entry with a matching id wins,
		// and null is returned when none matches.
		for (int levelsIndex = 0; levelsIndex < Singleton<GameManager>.Instance.levelsDefinition["levels"].Count; levelsIndex++) {
			int levelsLevelId = Singleton<GameManager>.Instance.levelsDefinition["levels"][levelsIndex]["id"].AsInt;
			if (levelsLevelId == levelId) {
				levelNode = Singleton<GameManager>.Instance.levelsDefinition["levels"][levelsIndex];
				break;
			}					
		}	
		return levelNode;
	}

	//Prevent the screen from sleeping
	public static void SetScreenAwake(bool bAwake) {
		if (bAwake)
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		else
			Screen.sleepTimeout = Constants.SCREEN_AWAKE_TIME_NOT_DURING_GAME;
		Debug.Log ("--> Screen awake: " + bAwake);
	}





	/// <summary>
	/// Gets the stars for world (index)
	/// </summary>
	/// <returns>The stars for world.</returns>
	/// <param name="worldIndex">World index.</param>
	public static int GetStarsForWorld(int worldIndex) {
		int worldStars = 0;
		// Sums a fixed count of levels per world, so worldIndex must name an existing world with
		// at least that many level entries.
		for (int index = 0 ; index < Constants.NUM_OF_LEVELS_IN_WORLD ; index++) {
			worldStars += Singleton<GameManager>.Instance.playerData.worldsInfo[worldIndex].levels[index].numOfStars;
		}

		return worldStars;
	}


	/// <summary>
	/// Returns the highest level that the user reached so far
	/// </summary>
	/// <returns>The highest reached level index.</returns>
	public static int GetHighestReachedLevelIndex() {
		// Counts started levels in world-then-level order up to the first unstarted one, then
		// steps back one. For example, levels 0 to 4 started and level 5 not gives 5, then 4. If
		// the first level is unstarted the result is -1; if none are, it is the last index over
		// all worlds.
		int highestReachedLevelIndex = 0;
		bool found = false;
		for (int worldIndex = 0 ; worldIndex < Constants.NUM_OF_WORLDS ; worldIndex++) {
			for (int levelsIndex = 0 ; levelsIndex < Constants.NUM_OF_LEVELS_IN_WORLD ; levelsIndex++) {
				if (Singleton<GameManager>.Instance.playerData.worldsInfo[worldIndex].levels[levelsIndex].started == false) {
					found = true;
					break;
				}

				highestReachedLevelIndex++;
			}

			if (found) {
				break;
			}
		}

		if (found) {
			highestReachedLevelIndex--;
		} else {
			highestReachedLevelIndex = (Constants.NUM_OF_WORLDS * Constants.NUM_OF_LEVELS_IN_WORLD) - 1;
		}

		return highestReachedLevelIndex;
	}


	//XML Helper functions
	public static void setBoolValue(XmlElement xmlElement, out bool outValue, bool defValue) {
		if (xmlElement != null) {
			bool.TryParse (xmlElement.InnerText, out outValue);
		} else {
			outValue = defValue;
		}
	}

	public static void setFloatValue(XmlElement xmlElement, out float outValue, float defValue) {
		if (xmlElement != null) {
			// Unparsable text also falls back to defValue, not just a missing element.
			if (!float.TryParse (xmlElement.InnerText, out outValue)) {
				outValue = defValue;
			}
		} else {
			outValue = defValue;
		}
	}

	public static void setUintlValue(XmlElement xmlElement, out uint outValue, uint defValue) {
		if (xmlElement != null) {
			if (!uint.TryParse (xmlElement.InnerText, out outValue)) {
				outValue = defValue;
			}
		} else {
			outValue = defValue;
		}
	}

	public static void setLonglValue(XmlElement xmlElement, out long outValue, long defValue) {
		if (xmlElement != null) {
			if (!long.TryParse (xmlElement.InnerText, out outValue)) {
				outValue = defValue;
			}
		} else {
			outValue = defValue;
		}
	}

	public static string GetSecondsInTimeFormat(int seconds){
		string retVal = string.Empty;

		// For example, 125 gives 2 and 5, shown as 2:05; minutes are not padded, so 600 gives
		// 10:00.
		int minutes = seconds / 60;
		int remainingSeconds = seconds % 60;

		retVal += minutes.ToString() + ":";
		if (remainingSeconds > 9) {
			retVal += remainingSeconds.ToString();
		} else { // 00
			retVal += "0" + remainingSeconds.ToString();
		}

		return retVal;
	}



}
