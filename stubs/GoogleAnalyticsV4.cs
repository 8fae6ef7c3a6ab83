// Stand-in for the Google Analytics V4 plugin's GoogleAnalyticsV4 component: hits are printed.
using System;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour {
	static GoogleAnalyticsV4 current;

	// In a game the component sits in the first scene; here it is made on first use and kept across scenes.
	public static GoogleAnalyticsV4 instance {
		get {
			if (current == null) {
				GameObject holder = new GameObject("GoogleAnalyticsV4");
				DontDestroyOnLoad(holder);
				current = holder.AddComponent<GoogleAnalyticsV4>();
			}
			return current;
		}
	}

	public void StartSession() {
		Console.WriteLine("ga: session start");
	}

	public void LogScreen(string title) {
		Console.WriteLine("ga: screen " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) {
		Console.WriteLine("ga: event " + eventCategory + "/" + eventAction + "/" + eventLabel + " " + value);
	}
}
