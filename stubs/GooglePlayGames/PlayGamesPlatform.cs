// Stand-in for the Google Play Games plugin's PlayGamesPlatform: activation is only recorded (sign-in goes through UnityEngine.Social).
namespace GooglePlayGames {
	public class PlayGamesPlatform {
		static PlayGamesPlatform active;

		PlayGamesPlatform() {}

		public static PlayGamesPlatform Activate() {
			if (active == null) active = new PlayGamesPlatform();
			return active;
		}

		// Not activated; for Host.Reset.
		internal static void Reset() { active = null; }
	}
}
