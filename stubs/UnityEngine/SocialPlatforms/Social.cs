// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: an in-memory local player whose reports are kept.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine {
	public static class Social {
		static LocalUser user = new LocalUser();
		static readonly SortedDictionary<string, double> achievements = new SortedDictionary<string, double>(StringComparer.Ordinal);
		static readonly SortedDictionary<string, long> scores = new SortedDictionary<string, long>(StringComparer.Ordinal);

		public static ILocalUser localUser { get { return user; } }

		// Kept values only rise, as on a real platform.
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			bool ok = user.authenticated;
			if (ok) {
				double old;
				achievements[achievementID] = achievements.TryGetValue(achievementID, out old) ? Math.Max(old, progress) : progress;
			}
			if (callback != null) callback(ok);
		}

		public static void ReportScore(long score, string board, Action<bool> callback) {
			bool ok = user.authenticated;
			if (ok) {
				long old;
				scores[board] = scores.TryGetValue(board, out old) ? Math.Max(old, score) : score;
			}
			if (callback != null) callback(ok);
		}

		public static void ShowAchievementsUI() {
			// Writes the kept progress to standard output, one line per id in ordinal order, where
			// Unity opens the platform's achievements view.
			if (achievements.Count == 0) Console.WriteLine("achievements: none");
			foreach (KeyValuePair<string, double> a in achievements)
				Console.WriteLine("achievements: " + a.Key + "=" + a.Value.ToString("0.0##", CultureInfo.InvariantCulture));
		}

		public static void ShowLeaderboardUI() {
			// Prints each board's best score in the same way instead of showing a leaderboard
			// view.
			if (scores.Count == 0) Console.WriteLine("leaderboard: none");
			foreach (KeyValuePair<string, long> s in scores)
				Console.WriteLine("leaderboard " + s.Key + ": " + s.Value);
		}

		// Signed out, nothing kept; for Host.Reset.
		internal static void Reset() {
			user = new LocalUser();
			achievements.Clear();
			scores.Clear();
		}
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}

namespace UnityEngine.SocialPlatforms.Impl {
	// The local player: sign-in always succeeds.
	internal class LocalUser : ILocalUser {
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback) {
			authenticated = true;
			if (callback != null) callback(true);
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter {
	// The game imports this namespace; nothing in it is used.
	internal static class GameCenterPlatform {}
}
