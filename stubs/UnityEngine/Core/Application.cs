// Stand-in for UnityEngine.Application, RuntimePlatform and SystemLanguage: this console host as the running player.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public static class Application {
		static string s_dataPath;
		static SystemLanguage? s_language;

		public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }

		// The host ends when it sees Host.QuitRequested.
		public static void Quit() { Engine.quitRequested = true; }

		// Default: a folder "data" under the current directory; created when asked for.
		public static string persistentDataPath {
			get {
				string path = s_dataPath ?? Path.Combine(Environment.CurrentDirectory, "data");
				Directory.CreateDirectory(path);
				return path;
			}
			set { s_dataPath = value; }
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		// From the UI culture's English name (English when it names no SystemLanguage); the host may set it.
		public static SystemLanguage systemLanguage {
			get {
				if (s_language == null) {
					string n = CultureInfo.CurrentUICulture.EnglishName;
					int cut = n.IndexOf(" (", StringComparison.Ordinal);
					if (cut >= 0) n = n.Substring(0, cut);
					SystemLanguage lang;
					s_language = Enum.TryParse(n, true, out lang) && Enum.IsDefined(typeof(SystemLanguage), lang) && lang != SystemLanguage.Unknown
						? lang : SystemLanguage.English;
				}
				return s_language.Value;
			}
			set { s_language = value; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static string version { get { return "1.0"; } }
	}

	public enum RuntimePlatform {
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
		Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}
}
