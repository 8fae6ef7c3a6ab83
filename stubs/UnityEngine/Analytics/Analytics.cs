// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): events are printed.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Analytics {
	public static class Analytics {
		/// <summary>
		/// Returns void here, while Unity's CustomEvent returns an AnalyticsResult.
		/// </summary>
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			List<string> parts = new List<string>();
			if (eventData != null)
				foreach (KeyValuePair<string, object> p in eventData) parts.Add(p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
			Console.WriteLine("analytics: " + customEventName + " " + string.Join(", ", parts));
		}

		public static void SetUserId(string userId) {
			Console.WriteLine("analytics: user " + userId);
		}
	}
}
