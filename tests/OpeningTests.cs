/*
 * Each test drives the opening scene through GameRun script lines and checks the scene and canvas
 * lines of screen dumps, log text, UI components and the player data in the GameManager singleton.
 * The two lookups differ: All filters every object Host holds by name, inactive ones included,
 * while Find goes through GameObject.Find and throws when that gives null. Player data edited and
 * saved within one run is loaded by the following game.Start.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The start, the opening menus, level selection and the opening screen's effects, through the host.
public class OpeningTests
{
	/// <summary>
	/// From the welcome screen to level selection, with 2.5 s of waits.
	/// </summary>
	const string Levels = "wait 1\nsend OpeningScreensScene OnPlayPressed\nwait 1.5\n";

	static GameObject[] All(string name)
	{
		return Host.AllObjects.Where(g => g.name == name).ToArray();
	}

	static Transform Find(string name)
	{
		return GameObject.Find(name).transform;
	}

	static PlayerDataVO Player
	{
		get { return Singleton<GameManager>.Instance.playerData; }
	}

	[Fact]
	public void StartLoadsTheGameAndASecondStartSeesTheProgressOfTheFirst()
	{
		using (GameRun game = new GameRun())
		{
			string first = game.Start("wait 1\nscreen\nsend OpeningScreensScene OnPlayPressed\nwait 1.5\nscreen\nclick LevelBoxUI(Clone)\nwait 2.5\ntouch Dragon flag\nwait 3");
			Assert.Contains("Number of levels in game: 45", first);
			Assert.Contains("IAP initialized", first);
			Assert.Contains("already have full energy", first);
			Assert.Contains("You've successfully logged in", first);
			Assert.Contains("scene: LevelSelectionScene\ncanvas: WelcomeScreenCanvas\n", first);
			Assert.Contains("LevelNameText: Stone Tower", first);
			// The remote settings request runs on its own; the closed port answers it soon.
			for (int i = 0; i < 100 && !first.Contains("Error getting data from server"); i++)
			{
				Thread.Sleep(20);
				first += game.Run("wait 0.1");
			}
			Assert.Contains("Error getting data from server", first);

			// The second start loads the first one's save, so level 2, opened by the win, can be
			// played.
			string second = game.Start(Levels + "click LevelBoxUI(Clone) 2\nwait 2\nscreen");
			Assert.Contains("Data loaded", second);
			Assert.Contains("LevelNameText: Level 2", second);
		}
	}

	[Fact]
	public void OpeningMenusOpenAndCloseWithPlaySettingsAndEscape()
	{
		using (GameRun game = new GameRun())
		{
			Assert.Contains("canvas: LevelSelectionCanvas", game.Start(Levels + "screen"));
			Assert.EndsWith("canvas: WelcomeScreenCanvas\n", game.Run("key Escape\nwait 1.5\nscreen"));
			// Escape on the welcome screen asks to quit; Button2 below declines, and Button1 later
			// confirms.
			Assert.Contains("popup: Are you sure you want to quit?", game.Run("key Escape\nwait 1\nscreen"));
			Assert.EndsWith("canvas: WelcomeScreenCanvas\n", game.Run("click Button2\nwait 1\nscreen"));
			Assert.Contains("canvas: SettingsPanelCanvas", game.Run("send OpeningScreensScene OnSettingsToggle\nwait 1\nscreen"));
			Assert.EndsWith("canvas: WelcomeScreenCanvas\n", game.Run("key Escape\nwait 1\nscreen"));
			Assert.EndsWith("quit\n", game.Run("key Escape\nwait 1\nclick Button1"));
			Assert.True(Host.QuitRequested);
		}
	}

	[Fact]
	public void TheBackKeyIsIgnoredWhileAScreenMoves()
	{
		using (GameRun game = new GameRun())
		{
			// The Escape sent while level selection is still moving in is ignored.
			Assert.Contains("canvas: LevelSelectionCanvas", game.Start("wait 1\nsend OpeningScreensScene OnPlayPressed\nkey Escape\nwait 1.5\nscreen"));
			string settings = game.Run("key Escape\nwait 1.5\nsend OpeningScreensScene OnSettingsToggle\nkey Escape\nwait 1\nscreen");
			Assert.Contains("canvas: SettingsPanelCanvas", settings);
			Assert.DoesNotContain("ShowQuitMessage", settings);
		}
	}

	[Fact]
	public void ClickingAnOpenLevelStartsItInTheGameScene()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.Start(Levels + "click LevelBoxUI(Clone)\nwait 2.5\nscreen");
			// LevelId counts from 0: level 1 is 0.
			Assert.Contains("LevelStart ver=1.0, platform=LinuxPlayer, soundOn=True, musicOn=True, LevelId=0", output);
			Assert.Contains("scene: GameScene\ncanvas: GameCanvas\n", output);
			Assert.Contains("LevelNameText: Level 1", output);
			Assert.Equal(GameManager.GameState.GameRunning, Singleton<GameManager>.Instance.gameState);
		}
	}

	// Level 1 won with its three coins, then a life lost on level 2, then back to level selection.
	[Fact]
	public void LevelSelectionShowsTheWorldsStarsOpenLevelsDotsAndLives()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.Start(Levels + "click LevelBoxUI(Clone)\nwait 2.5\ntouch Dragon coin\ntouch Dragon coin\ntouch Dragon coin\n"
				+ "touch Dragon flag\nwait 3\ntouch Dragon MainCamera\nwait 2.5\nsend GameScene OnLevelButtonPressed\nwait 1.5\nscreen");
			// One life lost, the next one just under 4 minutes away.
			Assert.Contains("EnergyCount: 9\n  TimerText: 03:5", output);
			Transform[] grids = All("LevelsGrid").Select(g => g.transform).ToArray();
			Assert.Equal(3, grids.Length);
			foreach (Transform grid in grids)
			{
				Assert.Equal(15, grid.childCount);
				// Three worlds of 15 boxes each, the 15th a boss box.
				Assert.Equal("LevelBossBoxUI(Clone)", grid.GetChild(14).name);
			}
			// The three star images, whose names begin with "Start", are all shown for the three
			// coins.
			Image[] stars = grids[0].GetChild(0).GetComponentsInChildren<Image>().Where(i => i.name.StartsWith("Start")).ToArray();
			Assert.Equal(new[] { true, true, true }, stars.Select(i => i.enabled));
			// Level 1 won and level 2 open; level 3 still locked.
			Assert.Equal(new[] { true, true, false }, grids[0].Cast<Transform>().Take(3).Select(t => t.GetComponent<Button>().interactable));
			Toggle[] dots = All("DotToggleButton(Clone)").Select(g => g.GetComponent<Toggle>()).ToArray();
			Assert.Equal(new[] { true, false, false }, dots.Select(d => d.isOn));
			Assert.Contains("GoingToGame", game.Run("click LevelBoxUI(Clone) 2\nwait 0.1"));

			game.Start(Levels);
			// Dragging the panel 700 left turns to world 2, whose first level, 16, is still
			// locked, so clicking it starts nothing.
			output = game.Run("send LevelSelectionCanvas StartDrag\nmove WorldsScrollPanel -700 0 0\nwait 0.5\nsend LevelSelectionCanvas EndDrag\nwait 1.5\nscreen\nclick LevelBoxUI(Clone)\nwait 1");
			Assert.Contains("LevelText: 16", output);
			Assert.Contains("LevelNameText: Ice Tower", output);
			Assert.DoesNotContain("GoingToGame", output);
			Assert.Equal(new[] { false, true, false }, All("DotToggleButton(Clone)").Select(g => g.GetComponent<Toggle>().isOn));
		}
	}

	[Fact]
	public void ABossWithoutEnoughStarsOrALevelWithoutLivesOpensItsPopup()
	{
		using (GameRun game = new GameRun())
		{
			game.Start();
			Player.worldsInfo[0].levels[14].started = true;
			// World 1's boss, index 14, is opened but needs 3 stars.
			Player.worldsInfo[0].levels[14].minStars = 3;
			Singleton<GameManager>.Instance.SaveData();
			string output = game.Start(Levels + "screen\nclick LevelBossBoxUI(Clone)\nwait 1\nscreen");
			Assert.Contains("MinStarsText: 0/3", output);
			Assert.Contains("popup: You need 3 stars in this world to enter the boss level.", output);
			Assert.DoesNotContain("popup:", game.Run("click Button3\nwait 1\nscreen"));
			// With no lives, a level opens the lives popup instead of the game.
			Player.energySystem.currentCount = 0;
			output = game.Run("click LevelBoxUI(Clone)\nwait 1\nscreen");
			Assert.Contains("popup: Need more lives?", output);
			Assert.DoesNotContain("GoingToGame", output);
			// With the lives turned off the level plays.
			Player.energySystem.enabled = false;
			Singleton<GameManager>.Instance.SaveData();
			// Saved with lives turned off, the next start plays a level even with 0 lives.
			Assert.Contains("scene: GameScene", game.Start(Levels + "click LevelBoxUI(Clone)\nwait 3\nscreen"));
			Assert.Equal(GameManager.GameState.GameRunning, Singleton<GameManager>.Instance.gameState);
		}
	}

	[Fact]
	public void OpeningEffectsRun()
	{
		using (GameRun game = new GameRun())
		{
			game.Start("wait 0.1");
			// The bird furthest right flies on to the left edge, where it comes back from the right
			// (one already back there may wait a second before it flies).
			float right = Constants.SCREEN_WIDTH / 2f * 1.3f;
			Transform bird = All("BirdImage(Clone)").Select(g => g.transform).Where(t => t.localPosition.x < right).OrderBy(t => t.localPosition.x).Last();
			float birdX = bird.localPosition.x;
			game.Run("wait 0.1");
			Assert.True(bird.localPosition.x < birdX);
			// Put one unit past the left edge, the bird is back at the right edge after one 0.02 s
			// wait, to 3 decimals.
			bird.localPosition = new Vector3(-right - 1f, 0f, 0f);
			game.Run("wait 0.02");
			Assert.Equal(right, bird.localPosition.x, 3);
			game.Run("wait 1.1");
			Assert.True(bird.localPosition.x < right);

			float cloudsX = Find("CloudsFarImage").localPosition.x;
			Vector3 ring = Find("PlayRingImage").localEulerAngles;
			Image eyes = Find("DragonEyesImage").GetComponent<Image>();
			Assert.False(eyes.enabled);
			bool closed = false, reopened = false;
			// 270 steps of 0.01 s, 2.7 s in all: closed turns true once the eyes image shows,
			// reopened once it hides again after that.
			for (int i = 0; i < 270; i++)
			{
				game.Run("wait 0.01");
				closed |= eyes.enabled;
				reopened |= closed && !eyes.enabled;
			}
			Assert.True(reopened);
			// Meanwhile the far clouds drifted left, the ring turned and the head tilted.
			Assert.True(Find("CloudsFarImage").localPosition.x < cloudsX);
			Assert.NotEqual(ring, Find("PlayRingImage").localEulerAngles);
			Assert.NotEqual(0f, Find("DragonHeadImage").localEulerAngles.z);
		}
	}
}
