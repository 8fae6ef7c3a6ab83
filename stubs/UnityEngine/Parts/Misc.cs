// Stand-in for UnityEngine's ParticleSystem, Canvas, Sprite, Gyroscope, Screen, SleepTimeout and SystemInfo: values only.
namespace UnityEngine {
	public class ParticleSystem : Component {
		public void Play() {}   // nothing is drawn
	}

	public class Canvas : Behaviour {}

	public class Sprite : Object {
		public Sprite() {}
	}

	// Input.gyro's device; this host has none (SystemInfo.supportsGyroscope is false).
	public class Gyroscope {
		internal Gyroscope() {}
		public bool enabled { get; set; }
		public Vector3 rotationRate { get; internal set; } = Vector3.zero;
	}

	public static class Screen {
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo {
		public static string deviceModel { get { return "console host"; } }
		public static bool supportsGyroscope { get { return false; } }
	}
}
