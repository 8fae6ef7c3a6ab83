// Stand-in for UnityEngine.Input and KeyCode: keys are set by the host and read frame by frame.
namespace UnityEngine {
	public static class Input {
		public static bool GetKey(KeyCode key) { return Engine.keysNow.Contains(key); }

		// In the first frame the key is down.
		public static bool GetKeyDown(KeyCode key) { return Engine.keysNow.Contains(key) && !Engine.keysBefore.Contains(key); }

		// In the first frame the key is up again.
		public static bool GetKeyUp(KeyCode key) { return !Engine.keysNow.Contains(key) && Engine.keysBefore.Contains(key); }

		public static Gyroscope gyro {
			get {
				if (Engine.gyro == null) Engine.gyro = new Gyroscope();
				return Engine.gyro;
			}
		}
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}
}
