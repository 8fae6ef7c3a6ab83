/*
 * Each test drives the menus and levels with script strings built from the constants below and,
 * between runs, reads or edits the player data held by the GameManager singleton. An edit stays in
 * the running game until SaveData writes it; saving before a game.Start lets that start load it.
 * Results are checked in the text Run and Start return, mostly the last screen dump, and in the
 * AudioSources on the AudioManager's object.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Lives, the add-lives popup and the purchase, settings, the rate-us prompt, sounds and music.
public class LivesTests
{
	/// <summary>
	/// From the welcome screen to level selection, with 2.5 s of waits.
	/// </summary>
	const string Levels = "wait 1\nsend OpeningScreensScene OnPlayPressed\nwait 1.5\n";
	// Level 1 lost by falling off the tower; the game starts it again.
	const string LoseLevel1 = "click LevelBoxUI(Clone)\nwait 3\nmove Dragon 0 -1 0\nwait 2\n";
	const string BackToLevels = "send GameScene OnGamePause\nsend GameScene OnLevelButtonPressed\nwait 1.5\n";
	const string Settings = "wait 1\nsend OpeningScreensScene OnSettingsToggle\nwait 1\n";
	const string BackToWelcome = "send OpeningScreensScene OnPlayPressed\nwait 1\nsend OpeningScreensScene onBackPressed\nwait 3\nscreen\n";

	static PlayerDataVO Data { get { return Singleton<GameManager>.Instance.playerData; } }

	/// <summary>
	/// Backdates the last grant by minutesAgo, stored with DateTime.ToBinary, and saves so the next
	/// game.Start loads it.
	/// </summary>
	static void SaveLives(uint count, int minutesAgo)
	{
		Data.energySystem.currentCount = count;
		Data.energySystem.lastGrantTime = DateTime.Now.AddMinutes(-minutesAgo).ToBinary();
		Singleton<GameManager>.Instance.SaveData();
	}

	/// <summary>
	/// Text from the last "&gt; screen" on; with no screen command LastIndexOf gives -1 and
	/// Substring throws.
	/// </summary>
	static string LastScreen(string output)
	{
		return output.Substring(output.LastIndexOf("> screen"));
	}

	static bool Playing(string clip)
	{
		return Array.Exists(Singleton<AudioManager>.Instance.gameObject.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == clip);
	}

	static string SpriteOf(string name)
	{
		return GameObject.Find(name).GetComponent<Image>().sprite.name;
	}

	[Fact]
	public void LostLevelTakesALifeThatComesBackAfterTheAppWasAway()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.Start(Levels + LoseLevel1 + BackToLevels + "screen");
			// One life lost: 9 left, and the next one just under 4 minutes away.
			Assert.Matches(@"EnergyCount: 9\s+TimerText: 03:5\d", output);
			// Backdating by the fill interval lets the pause and resume grant the missing life.
			Data.energySystem.lastGrantTime = DateTime.Now.AddMinutes(-Data.energySystem.fillRateMin).ToBinary();
			Assert.Matches(@"EnergyCount: 10\s+TimerText: Full", game.Run("app pause\napp resume\nscreen"));
		}
	}

	[Fact]
	public void SavedGrantTimeGivesALifePerIntervalOnStartUpToTheMaximum()
	{
		using (GameRun game = new GameRun())
		{
			game.Start();
			// The timer then shows 4 − 1 = 3 minutes less the seconds already gone, 02:5x.
			SaveLives(3, 9);   // a life every 4 minutes: two lives, one minute towards the next
			Assert.Matches(@"EnergyCount: 5\s+TimerText: 02:5\d", game.Start(Levels + "screen"));
			// 8 + 60 / 4 = 23 lives, capped at 10.
			SaveLives(8, 60);
			Assert.Matches(@"EnergyCount: 10\s+TimerText: Full", game.Start(Levels + "screen"));
		}
	}

	[Fact]
	public void PlusButtonOffersBuyingOrAVideoThatRefillsTheLives()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.Start(Levels + "send OpeningScreensScene OnAddLives\nwait 1\nscreen\nclick Button1\nwait 1\nscreen");
			// With full lives the first button declines, and the last screen shows the popup
			// closed.
			Assert.Matches(@"Button1Text: No thanks\s+Button2Text: Yes", output);
			Assert.DoesNotContain("popup:", LastScreen(output));
			// With 9 lives the plus button offers a video; Button1 plays it and the lives refill
			// to 10.
			output = game.Run(LoseLevel1 + BackToLevels + "click PlusButton\nwait 1\nscreen\nclick Button1\nwait 1\nscreen");
			Assert.Matches(@"Button1Text: Watch video\s+Button2Text: Full version", output);
			Assert.Contains("ad shown: rewardedVideo", output);
			Assert.Contains("EnergyCount: 10", LastScreen(output));
			Assert.DoesNotContain("popup:", LastScreen(output));
		}
	}

	[Fact]
	public void StoreDeclinesTheBuyAndAnOwnedProductUnlocksTheFullVersion()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.Start(Levels + LoseLevel1 + BackToLevels + "click PlusButton\nwait 1\nclick Button2\nwait 1\nscreen");
			Assert.Contains("Purchase failed", output);
			Assert.False(Data.general.fullVersionUnlocked);
			Assert.Contains("EnergyCount: 9", LastScreen(output));

			// Owned in the store: the restore in the settings finds it.
			UnityPurchasing.TestMarkOwned("unlock_full_version");
			game.Run("send OpeningScreensScene OnSettingsToggle\nwait 1\nclick RestorePurchaseButton\nwait 1");
			Assert.True(Data.general.fullVersionUnlocked);
			// Unlocking also fills the lives.
			Assert.Equal(Data.energySystem.maxCount, Data.energySystem.currentCount);
			// Escape closes the settings; afterwards a lost level takes no life and level
			// selection shows no life counter.
			output = game.Run("key Escape\nwait 1\n" + LoseLevel1 + BackToLevels + "screen");
			Assert.Contains("Game ended, isWinner: False", output);
			Assert.Equal(Data.energySystem.maxCount, Data.energySystem.currentCount);
			Assert.DoesNotContain("EnergyCount", LastScreen(output));
		}
	}

	[Fact]
	public void SettingsTogglesAreSavedAboutScrollsAndClosesRateUsAndRestore()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.Start(Settings + "click ToggleSoundsImage\nclick ToggleMusicImage\nclick RestorePurchaseButton\nclick RateUsButton\nclick AboutButton\nwait 1.5");
			Assert.Equal("pause-menu-bt-sounds-off", SpriteOf("ToggleSoundsImage"));
			Assert.Equal("pause-menu-bt-music-off", SpriteOf("ToggleMusicImage"));
			Assert.DoesNotContain("sound:", output.Substring(output.IndexOf("> click ToggleSoundsImage")));
			Assert.Contains("Transactions restored: True", output);
			// Restore reports success, but nothing is owned yet, so the game stays locked.
			Assert.False(Data.general.fullVersionUnlocked);
			Assert.Contains("open url: https://play.google.com/store/apps/details?id=", output);
			Assert.Contains("Achievent reached: " + Constants.ACHIEVMENT_INVESTIGATOR, output);
			Assert.True(GameObject.Find("AboutTextPanel").transform.localPosition.y > -407f);
			// Moving the panel to 1090 ends the scroll; 2 s later the settings canvas is gone.
			output = game.Run("move AboutTextPanel 0 1090 0\nwait 2\nscreen");
			Assert.DoesNotContain("SettingsPanelCanvas", LastScreen(output));

			// A new start keeps the saved settings; turning music back on makes the opening music
			// the first sound line.
			output = game.Start(Settings + "click AboutButton\nclick ToggleMusicImage");
			Assert.Equal("pause-menu-bt-sounds-off", SpriteOf("ToggleSoundsImage"));
			Assert.Contains("Investigator acheivement already reached", output);
			Assert.Equal("sound: opening_screen_music", Array.Find(output.Split('\n'), l => l.StartsWith("sound:")));
		}
	}

	[Fact]
	public void RateUsAsksAfterTheGamesAndDaysNoStartsOverYesNeverAgain()
	{
		using (GameRun game = new GameRun())
		{
			game.Start("wait 3");
			PlayerDataVO.RateUsSystem rate = Data.rateUsSystem;
			// One game short of the threshold: no prompt.
			rate.numOfGamesSinceLastShown = rate.minGamesForShow - 1;
			Assert.DoesNotContain("popup:", game.Run(BackToWelcome));
			rate.numOfGamesSinceLastShown++;
			// Button2 declines: the prompt closes and the game count starts over at 0.
			string output = game.Run(BackToWelcome + "click Button2\nwait 1\nscreen");
			Assert.Contains("popup: " + LangScript.getString("PLEASE_RATE_US"), output);
			Assert.DoesNotContain("popup:", LastScreen(output));
			Assert.Equal(0u, rate.numOfGamesSinceLastShown);

			rate.numOfGamesSinceLastShown = rate.minGamesForShow;
			// Enough games, but it was just shown, so the days rule still blocks it.
			Assert.DoesNotContain("popup:", game.Run(BackToWelcome));
			rate.lastTimeShown = DateTime.Now.AddDays(-rate.minTimeForShowDays).ToBinary();
			// Backdated by the minimum days the prompt returns, and Button1 opens the store page.
			Assert.Contains("open url:", game.Run(BackToWelcome + "click Button1"));
			rate.numOfGamesSinceLastShown = rate.minGamesForShow;
			rate.lastTimeShown = 0;
			// After a yes, meeting both rules again shows nothing.
			Assert.DoesNotContain("popup:", game.Run(BackToWelcome));
		}
	}

	[Fact]
	public void LeavingTheWelcomeScreenBeforeTheRatePromptKeepsItForLater()
	{
		using (GameRun game = new GameRun())
		{
			game.Start();
			Data.rateUsSystem.numOfGamesSinceLastShown = Data.rateUsSystem.minGamesForShow;
			Singleton<GameManager>.Instance.SaveData();
			// Leaving for level selection within 0.5 s gives no prompt; coming back shows it.
			Assert.DoesNotContain("popup:", game.Start("wait 0.5\nsend OpeningScreensScene OnPlayPressed\nwait 3\nscreen"));
			Assert.Contains("popup:", game.Run("send OpeningScreensScene onBackPressed\nwait 3\nscreen"));
		}
	}

	[Fact]
	public void EachWorldPlaysItsMusicAndTheWorldCompleteMusicAtItsEnd()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.StartLevel(14, "wait 1\ntouch Dragon flag\nwait 5\nclick ContinueButton\nwait 3");
			int world1 = output.IndexOf("sound: music_world1"), complete = output.IndexOf("sound: world_complete_music");
			// Index 14 is the 15th and last level of world 1: its music, then the world-complete
			// music, then world 2's, in that order.
			Assert.True(world1 >= 0 && complete > world1 && output.IndexOf("sound: music_world2") > complete);
		}
	}

	[Fact]
	public void LoopSoundsStartAndStopWithTheGame()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(3, "wait 1\ntouch Dragon shield\nwait 0.5");   // level 4: a shield
			Assert.True(Playing("FireLoop2") && Playing("dome_sound"));
			game.Run("send GameScene OnGamePause");
			Assert.False(Playing("FireLoop2") || Playing("dome_sound"));
			// i / 15 is the world and i % 15 the level, so i = 25 marks world 1's level 10, the
			// 11th of world 2.
			for (int i = 0; i < 26; i++) Data.worldsInfo[i / 15].levels[i % 15].started = true;
			// level 26, the 11th of world 2: the tower collapses from floor 2
			game.Run("send GameScene OnLevelButtonPressed\nwait 1.5\nclick LevelBoxUI(Clone) 11\nwait 3\nmove Dragon 0 3.5 2.5\nwait 0.5");
			Assert.True(Playing("earthquake_sound"));
			game.Run(BackToLevels);
			Assert.False(Playing("earthquake_sound"));
		}
	}

	[Fact]
	public void WithSoundsAndMusicOffNothingIsHeard()
	{
		using (GameRun game = new GameRun())
		{
			game.Start();
			Data.general.soundsEnabled = false;
			Data.general.musicEnabled = false;
			Singleton<GameManager>.Instance.SaveData();
			string output = game.Start(Levels + "click LevelBoxUI(Clone)\nwait 3\ntouch Dragon coin\nsend GameScene OnGamePause\nsend GameScene OnPlayButtonPressed\nwait 1");
			// The settings were saved before Start, so neither the coin, the pause nor the resume
			// plays anything.
			Assert.DoesNotContain("sound:", output);
		}
	}
}
