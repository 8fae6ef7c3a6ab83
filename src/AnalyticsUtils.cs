/*
 * Reports game events to two analytics back ends. Each public method first logs to the
 * GoogleAnalyticsV4 tracker when its static instance exists. It then always sends a Unity
 * Analytics custom event whose parameters carry the app version and platform, plus the player's
 * sound and music settings for level and screen events, all read from GameManager's player data.
 * StartSession sets the Unity Analytics user id from that same data, so GameManager must be loaded
 * first.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class AnalyticsUtils : Singleton<AnalyticsUtils> {

	/// <summary>
	/// Protected so outside code reaches the shared instance through
	/// Singleton&lt;AnalyticsUtils&gt;.Instance instead of constructing its own.
	/// </summary>
	protected AnalyticsUtils() {}


	#region general
	//General categories
	static string CATEGORY__GENERAL = "general";


	// general actions
	static string ACTION_CLICK = "click";
	/// <summary>
	/// Google Analytics actions for the three level events; each is paired with a label that adds a
	/// zero-padded level id.
	/// </summary>
	static string ACTION_LEVEL_START = "level_start";
	static string ACTION_LEVEL_FINISHED = "level_finished";
	static string ACTION_LEVEL_FAILED = "level_failed";
	#endregion


	#region Start session

	public void StartSession() {
		if (GoogleAnalyticsV4.instance != null) {
			GoogleAnalyticsV4.instance.StartSession();
		}
		// Runs whether or not a Google tracker exists, so Unity Analytics always gets the user id
		// stored in player data.
		Analytics.SetUserId(Singleton<GameManager>.Instance.playerData.general.userId);
	}

	#endregion


	#region click action
	/// <summary>
	/// Labels that callers pass to SendClickAction; the string value, not the field name, is what
	/// both back ends record.
	/// </summary>
	public static string CLICK_SOCIAL_LOGIN = "social_login";
	public static string CLICK_SOCIAL_ACHIEVEMETNS = "social_achievements";
	public static string CLICK_SOCIAL_LEADERBOARD = "social_leaderboard";
	public static string CLICK_SETTINGS = "settings";
	public static string CLICK_ABOUT = "about";
	public static string CLICK_RATE_US = "rateus";
	public static string CLICK_ADD_LIVES_FULL = "all_lives_full";
	public static string CLICK_ADD_LIVES_NOT_FULL = "all_lives_not_full";
	public static string CLICK_GO_PREMIUM = "go_primeum";
	public static string CLICK_WATCH_MOVIE = "watch_movie";


	/// <summary>
	/// Google gets the shared general category and click action with the given label, and Unity
	/// gets a ClickAction event with it as the action parameter; unlike level and screen events, no
	/// sound or music settings are attached.
	/// </summary>
	public void SendClickAction(string action) {
		if (GoogleAnalyticsV4.instance != null) {
			GoogleAnalyticsV4.instance.LogEvent(CATEGORY__GENERAL, ACTION_CLICK, action, 1);
		}		

		string eventName = "ClickAction";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("ver", Application.version);
		parameters.Add("platform", Application.platform);
		parameters.Add("action", action);
		Analytics.CustomEvent(eventName, parameters);			
	}
	#endregion

	#region level start

	public void SendLevelStart(int absoluteLevelId) {

		if (GoogleAnalyticsV4.instance != null) {
			// Pads ids below 10 with one zero, so 7 gives the label level_start_07 while 12 gives
			// level_start_12.
			string levelIdText = (absoluteLevelId < 10) ? "0" + absoluteLevelId.ToString() : absoluteLevelId.ToString();
			GoogleAnalyticsV4.instance.LogEvent (CATEGORY__GENERAL, ACTION_LEVEL_START, "level_start_" + levelIdText, 1);
		}
		        
        string eventName = "LevelStart";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("ver", Application.version);
        parameters.Add("platform", Application.platform);
        parameters.Add("soundOn", Singleton<GameManager>.Instance.playerData.general.soundsEnabled);
        parameters.Add("musicOn", Singleton<GameManager>.Instance.playerData.general.musicEnabled);
        // The custom event gets the raw int id, without the padding used in the Google label.
        parameters.Add("LevelId", absoluteLevelId);
        Analytics.CustomEvent(eventName, parameters);			
	}

	#endregion


	#region level finish
	public void SendLevelFinish(int absoluteLevelId, float time) {

		if (GoogleAnalyticsV4.instance != null) {
			string levelIdText = (absoluteLevelId < 10) ? "0" + absoluteLevelId.ToString() : absoluteLevelId.ToString();
			GoogleAnalyticsV4.instance.LogEvent (CATEGORY__GENERAL, ACTION_LEVEL_FINISHED, "level_finished_" + levelIdText, 1);
		}
		
		string eventName = "LevelFinish";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("ver", Application.version);
		parameters.Add("platform", Application.platform);
		parameters.Add("soundOn", Singleton<GameManager>.Instance.playerData.general.soundsEnabled);
		parameters.Add("musicOn", Singleton<GameManager>.Instance.playerData.general.musicEnabled);
		parameters.Add("LevelId", absoluteLevelId);
		// Time is passed through exactly as the caller gave it; nothing here converts or checks
		// its unit.
		parameters.Add("Time", time);
		Analytics.CustomEvent(eventName, parameters);			
	}

	#endregion
		
	#region level failed
	/// <summary>
	/// Same steps as SendLevelFinish apart from the failed action, label prefix and LevelFailed
	/// event name.
	/// </summary>
	public void SendLevelFailed(int absoluteLevelId, float time) {

		if (GoogleAnalyticsV4.instance != null) {
			string levelIdText = (absoluteLevelId < 10) ? "0" + absoluteLevelId.ToString() : absoluteLevelId.ToString();
			GoogleAnalyticsV4.instance.LogEvent (CATEGORY__GENERAL, ACTION_LEVEL_FAILED, "level_failed_" + levelIdText, 1);
		}
		
		string eventName = "LevelFailed";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("ver", Application.version);
		parameters.Add("platform", Application.platform);
		parameters.Add("soundOn", Singleton<GameManager>.Instance.playerData.general.soundsEnabled);
		parameters.Add("musicOn", Singleton<GameManager>.Instance.playerData.general.musicEnabled);
		parameters.Add("LevelId", absoluteLevelId);
		parameters.Add("Time", time);
		Analytics.CustomEvent(eventName, parameters);				
	}
	#endregion



	#region screen action
	public static string SCREEN_WELCOME = "welcome_screen";
	public static string SCREEN_LEVELS = "level_screen";
	public static string SCREEN_SETTINGS= "settings_screen";
	public static string SCREEN_ABOUT= "about_screen";	
    public static string SCREEN_GAME = "game_screen";	
    
	/// <summary>
	/// Google records a screen view through LogScreen rather than an event, while Unity Analytics
	/// gets a Screen custom event with the name and audio settings.
	/// </summary>
	public void SendScreenEvent(string screenName) {
		if (GoogleAnalyticsV4.instance != null) {
			GoogleAnalyticsV4.instance.LogScreen (screenName);
		}
		
		string eventName = "Screen";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("ver", Application.version);
        parameters.Add("platform", Application.platform);
        parameters.Add("soundOn", Singleton<GameManager>.Instance.playerData.general.soundsEnabled);
        parameters.Add("musicOn", Singleton<GameManager>.Instance.playerData.general.musicEnabled);
        parameters.Add("screenName", screenName);
        Analytics.CustomEvent(eventName, parameters);
	}
	#endregion
}
