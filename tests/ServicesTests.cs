/*
 * Exercises the services around gameplay through the same GameRun host. It covers social sign-in
 * and reports, remote settings served by a local HTTP server, texts with a fallback language,
 * analytics lines, log time stamps and a few standalone helpers. The string constants chain
 * commands: PlayLevel1 goes from the opening screen into level 1, WinLevel collects three coins
 * and the flag, and BackToWelcome returns to the welcome screen. Work that waits on a request goes
 * through RunUntil, which keeps advancing frames while real time passes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// Social, remote settings, texts, analytics, the debug log and the scripts nothing calls yet.
// The save file's tests are in ProjectClassesTests.
public class ServicesTests
{
	const string PlayLevel1 = "send OpeningScreensScene OnPlayPressed\nwait 2\nclick LevelBoxUI(Clone)\nwait 4\n";
	const string WinLevel = "touch Dragon coin\ntouch Dragon coin\ntouch Dragon coin\ntouch Dragon flag\nwait 3\n";
	const string BackToWelcome = "key Escape\nsend GameScene OnLevelButtonPressed\nwait 2\nkey Escape\nwait 2\n";

	static PlayerDataVO Data { get { return Singleton<GameManager>.Instance.playerData; } }

	/// <summary>
	/// GameObject.Find returns only active objects, so false means the object is absent or
	/// inactive.
	/// </summary>
	static bool Active(string name) { return GameObject.Find(name) != null; }

	// Frames run far faster than a request: go on until the game logs `text` (5 s at most).
	static string RunUntil(GameRun game, string output, string text)
	{
		Stopwatch watch = Stopwatch.StartNew();
		// Output accumulates across steps, so text logged in any step counts. After 5 s the loop
		// returns without the text and leaves the check to the caller's assertion.
		while (!output.Contains(text) && watch.ElapsedMilliseconds < 5000)
		{
			Thread.Sleep(10);
			output += game.Run("wait 0.02");
		}
		return output;
	}

	[Fact]
	public void SignInAtStartSwapsTheButtonsAndAWinIsReportedAndSaved()
	{
		using (GameRun game = new GameRun())
		{
			// Signing in automatically at start swaps the sign-in button for the achievement and
			// leaderboard buttons.
			Assert.Contains("You've successfully logged in.", game.Start("wait 3"));
			Assert.False(Active("GooglePlayButton"));
			Assert.True(Active("GooglePlayAchievementButton") && Active("GooglePlayLeaderboardButton"));

			// Reaching world 2 level 12 is the without-a-scratch rule.
			Data.worldsInfo[1].levels[11].started = true;
			string output = game.Run(PlayLevel1 + WinLevel + BackToWelcome
				+ "click GooglePlayLeaderboardButton\nclick GooglePlayAchievementButton");
			// Three coins in level 1 post a stars-collected score of 3.
			Assert.Contains("leaderboard YOUR_LEADERBOARD_STARS_COLLECTED_ID: 3", output);
			Assert.Contains("achievements: YOUR_ACHIEVEMENT_WITHOUT_A_SCRATCH_ID=100.0", output);
			Assert.Contains("achievements: YOUR_ACHIEVEMENT_EXPLOSION_MASTER_ID=0.0", output);

			game.Start();
			Assert.True(Data.achievements.completeLevel27WithoutScratch);
			// Explosion master is flagged only from 50 explosions.
			Assert.False(Data.achievements.explodeWithShield);
		}
	}

	[Fact]
	public void WithoutAutomaticSignInTheWelcomeButtonSignsIn()
	{
		using (GameRun game = new GameRun())
		{
			game.Start();
			Data.general.signinToSocialAutomatically = false;
			// Once the setting is off and saved, the next start skips sign-in until the button is
			// clicked.
			Singleton<GameManager>.Instance.SaveData();
			Assert.Contains("Not authenticated to services", game.Start("wait 3"));
			Assert.True(Active("GooglePlayButton"));
			Assert.False(Active("GooglePlayAchievementButton") || Active("GooglePlayLeaderboardButton"));

			string output = game.Run("click GooglePlayButton\nclick GooglePlayAchievementButton");
			Assert.Contains("You've successfully logged in.", output);
			Assert.Contains("achievements: none", output);
			Assert.False(Active("GooglePlayButton"));
			Assert.True(Active("GooglePlayLeaderboardButton"));
		}
	}

	[Fact]
	public void RemoteSettingsReplaceThePlayersAndAreSavedAndAnUnreachableServerIsOnlyLogged()
	{
		// The body is read from the stubs folder relative to the build output and sent for every
		// request.
		string body = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/config/proj_config_enc.txt"));
		// Binding to port 0 gets a free port from the system. The listener is then stopped so
		// HttpListener can take that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener server = new HttpListener();
		server.Prefixes.Add(prefix);
		server.Start();
		// This is a background thread so it cannot keep the process alive. Once server.Stop runs,
		// GetContext throws and the empty catch ends the loop.
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = server.GetContext();
					byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();

		try
		{
			using (GameRun game = new GameRun())
			{
				game.Start();
				Data.general.signinToSocialAutomatically = false;
				Singleton<GameManager>.Instance.SaveData();

				// Start's second argument is the settings URL. The server's settings replace the
				// player's and are saved, which turns automatic sign-in back on.
				Assert.Contains("Saving data", RunUntil(game, game.Start("", prefix + "proj_config_enc.txt"), "Got data from server"));
				Assert.True(Data.general.signinToSocialAutomatically);

				// The next start reads them from the save file; its request fails.
				Assert.Contains("Error getting data from server: ", RunUntil(game, game.Start(), "Error getting data"));
				Assert.True(Data.general.signinToSocialAutomatically);
				// These are the server file's values, read back in this order.
				Assert.Equal(new uint[] { 2, 5, 5, 3, 5 }, new uint[] {
					Data.rateUsSystem.minTimeForShowDays, Data.rateUsSystem.minGamesForShow,
					Data.energySystem.maxCount, Data.energySystem.fillRateMin, Data.energySystem.videoReward });
			}
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void TextsComeFromEnglishWhenTheSystemLanguageIsMissing()
	{
		SystemLanguage before = Application.systemLanguage;
		// French makes the game fall back to English texts. The original language is restored in
		// finally.
		Application.systemLanguage = SystemLanguage.French;
		try
		{
			using (GameRun game = new GameRun())
			{
				// The Replace puts a screen dump before PlayLevel1's click. Escape opens the quit
				// dialog, and Button2, labelled No, closes it.
				string output = game.Start("wait 3\nkey Escape\nwait 1\nscreen\nclick Button2\nwait 1\n" + PlayLevel1.Replace("click", "screen\nclick") + "screen");
				Assert.Contains("The specified language does not exist: French, switch to default language", output);
				Assert.Contains("MessageText: Are you sure you want to quit?", output);
				Assert.Contains("Button1Text: Yes", output);
				Assert.Contains("Button2Text: No", output);
				Assert.Contains("LevelNameText: Stone Tower", output);
				Assert.Contains("TimerText: Full", output);
				Assert.Contains("LevelNameText: Level 1", output);
			}
		}
		finally
		{
			Application.systemLanguage = before;
		}
	}

	[Fact]
	public void AnalyticsSendSessionScreensClicksAndLevelEvents()
	{
		using (GameRun game = new GameRun())
		{
			// The restart through OnRestartGame is where the level_failed lines are expected from,
			// before WinLevel finishes the level.
			string output = game.Start("wait 3\nclick GooglePlayAchievementButton\n" + PlayLevel1
				+ "key Escape\nsend GameScene OnRestartGame\nwait 4\n" + WinLevel);
			// These parameters are shared by the level events, and LevelId=0 is level 1.
			const string levelParams = "ver=1.0, platform=LinuxPlayer, soundOn=True, musicOn=True, LevelId=0";
			Assert.Contains("ga: session start", output);
			Assert.Contains("analytics: user " + Data.general.userId, output);
			Assert.Contains("ga: screen welcome_screen", output);
			Assert.Contains("analytics: Screen ver=1.0, platform=LinuxPlayer, soundOn=True, musicOn=True, screenName=level_screen", output);
			Assert.Contains("ga: event general/click/social_achievements 1", output);
			Assert.Contains("analytics: ClickAction ver=1.0, platform=LinuxPlayer, action=social_achievements", output);
			Assert.Contains("ga: event general/level_start/level_start_00 1", output);
			Assert.Contains("analytics: LevelStart " + levelParams + "\n", output);
			Assert.Contains("ga: event general/level_failed/level_failed_00 1", output);
			Assert.Contains("analytics: LevelFailed " + levelParams + ", Time=", output);
			Assert.Contains("ga: event general/level_finished/level_finished_00 1", output);
			Assert.Contains("analytics: LevelFinish " + levelParams + ", Time=", output);
		}
	}

	[Fact]
	public void LogLinesCarryTheTimeStamp()
	{
		using (GameRun game = new GameRun())
		{
			// Multiline lets ^ and $ match each line, and \r? allows Windows line ends.
			Assert.Matches(new Regex(@"^\d\d:\d\d:\d\d  Number of levels in game: 45\r?$", RegexOptions.Multiline), game.Start());
		}
	}

	[Fact]
	public void TestDragonMoveJumpsOnQRunsWhileWIsHeldAndLogsEachFrame()
	{
		using (GameRun game = new GameRun())
		{
			game.Start();
			GameObject dragon = new GameObject("TestDragon");
			Animator animator = dragon.AddComponent<Animator>();
			animator.DeclareClip("jump", 0.5f);
			dragon.AddComponent<testDragonMove>();
			// Reflection reads the Animator's private m_floats dictionary to see the speed
			// parameter.
			Dictionary<string, float> floats = (Dictionary<string, float>)typeof(Animator)
				.GetField("m_floats", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(animator);

			string output = game.Run("wait 0.05");
			// The 0.05 s wait logs the jump state three times, once per frame.
			Assert.Equal(3, Regex.Matches(output, "is: Jumping: False").Count);
			Assert.Equal(0f, floats["speed"]);
			Assert.Contains("is: Jumping: True", game.Run("key Q"));

			// SetKey keeps W down across frames until it is set false. Speed is 1 while W is held
			// and 0 after.
			Host.SetKey(KeyCode.W, true);
			game.Run("wait 0.02");
			Assert.Equal(1f, floats["speed"]);
			Host.SetKey(KeyCode.W, false);
			game.Run("wait 0.02");
			Assert.Equal(0f, floats["speed"]);
		}
	}

	[Fact]
	public void AndroidInstallerNameIsNoGetOffAndroid()
	{
		// Off Android the installer name is no_get.
		Assert.Equal("no_get", PlatformUtils.getAndroidInstallerName());
	}

	[Fact]
	public void GetOrAddComponentAddsOnlyWhenMissing()
	{
		using (GameRun game = new GameRun())
		{
			game.Start();
			GameObject holder = new GameObject("Holder");
			AudioSource added = holder.transform.GetOrAddComponent<AudioSource>();
			Assert.NotNull(added);
			// The second call returns the existing component, and only one AudioSource is on the
			// object.
			Assert.Same(added, holder.transform.GetOrAddComponent<AudioSource>());
			Assert.Single(holder.GetComponents<AudioSource>());
		}
	}
}
