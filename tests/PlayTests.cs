/*
 * Drives the game through GameRun, which takes newline-separated commands (wait, hold, key,
 * pointer, touch, click, send, screen) and returns the text the game printed. Each test then
 * checks the scene objects, animator flags and GameManager state those commands left behind. Every
 * test wraps its run in a using block, so the GameRun is disposed even when an assertion throws.
 * The static helpers look objects up again on every call, so they see the current level after a
 * restart or a new StartLevel. Angle, Ran and FacingRight turn the dragon's position around the
 * tower's vertical axis into an angle, and movement is measured that way.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
	/// <summary>
	/// These are properties rather than cached fields. Each access re-reads the singleton or
	/// searches the scene, so the values stay current after StartLevel or a restart replaces
	/// objects.
	/// </summary>
	static GameManager Manager { get { return Singleton<GameManager>.Instance; } }
	static GameObject Dragon { get { return GameObject.Find("Dragon"); } }
	static Animator DragonAnimator { get { return Dragon.GetComponent<Animator>(); } }
	/// <summary>
	/// The energy count is cast to int, and the death tests read it as the lives left.
	/// </summary>
	static int Lives { get { return (int)Manager.playerData.energySystem.currentCount; } }
	/// <summary>
	/// This script fragment moves the dragon one unit down and waits a second. The tests use it to
	/// make the dragon fall and lose a life.
	/// </summary>
	const string Fall = "move Dragon 0 -1 0\nwait 1\n";

	[Fact]
	public void GameSceneBuildsTheSelectedLevelAndRunsIt()
	{
		using (GameRun game = new GameRun())
		{
			// StartLevel takes a zero-based index, so index 2 is shown as Level 3. The second
			// argument holds extra commands; here, screen adds the on-screen texts to the output.
			string output = game.StartLevel(2, "screen");
			Assert.Contains("LevelNameText: Level 3", output);
			Assert.Equal(GameManager.GameState.GameRunning, Manager.gameState);
			Assert.Equal(2, Manager.currentLevelData.floors.Count);
			// Floors of 8 tiles climbing the spiral; missing tiles F1t5 and F2t3.
			for (int i = 1; i < 16; i++)
				Assert.True(Tile(i / 8, i % 8).transform.position.y > Tile((i - 1) / 8, (i - 1) % 8).transform.position.y);
			// In the comment above, F1t5 and F2t3 are one-based. They are Tile(0, 4) and Tile(1,
			// 2) here, and a missing tile shows as an inactive mTaperFloor.
			Assert.False(Tile(0, 4).mTaperFloor.activeSelf);
			Assert.False(Tile(1, 2).mTaperFloor.activeSelf);
			// Items on tiles are told apart by their GameObject tag.
			Assert.Equal("coin", Tile(0, 2).mItemGameObject.tag);
			Assert.Equal("flag", Tile(1, 7).mItemGameObject.tag);
			// On the start tile, facing right (the way the spiral climbs), the camera behind it.
			Vector3 p = Dragon.transform.position;
			// Unity's == on Vector3 allows only a tiny tolerance, so the dragon must sit 0.2 above
			// the start tile's position.
			Assert.True(Tile(0, 1).transform.position + Vector3.up * 0.2f == p);
			Assert.True(FacingRight() > 0.99f);
			// The camera is three times as far from the tower axis as the dragon, on the same
			// line, and 1.2 higher. For example, a dragon at (1, 0.2, 0) puts the camera at (3,
			// 1.4, 0).
			Assert.True(Camera.main.transform.position == new Vector3(p.x * 3f, p.y + 1.2f, p.z * 3f));
		}
	}

	[Fact]
	public void TheDragonRunsJumpsLandsAndIdles()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(1);
			// About a radian a second around the tower: right by the keys or the touch zones, then left.
			Assert.InRange(Ran(game, "hold RightArrow 0.5"), 0.45f, 0.55f);
			Assert.InRange(Ran(game, "hold LeftArrow 0.25"), -0.3f, -0.2f);
			// Pointer x = -100 steers right and x = -400 steers left, as the expected ranges show.
			Assert.InRange(Ran(game, "pointer down GamePanel -100 -700\nwait 0.5\npointer up GamePanel -100 -700"), 0.45f, 0.55f);
			// The extra wait after release still yields about -0.5, so lifting the finger stops
			// the dragon instead of letting it coast.
			Assert.InRange(Ran(game, "pointer down GamePanel -400 -700\nwait 0.5\npointer up GamePanel -400 -700\nwait 0.5"), -0.55f, -0.45f);
			// A finger sliding within the right zone asks to go right once; one slid in from the gap
			// stops the dragon when it is lifted.
			int goRight = 0;
			// This counts event_characterGoRight broadcasts. The two drags inside the same zone
			// must not raise the event again after the press.
			EventManagerScript.Instance.StartListening("event_characterGoRight", o => goRight++);
			game.Run("pointer down GamePanel -100 -700\npointer drag GamePanel -120 -700\npointer drag GamePanel -140 -700\npointer up GamePanel -140 -700");
			Assert.Equal(1, goRight);
			game.Run("pointer down GamePanel 100 -700\npointer drag GamePanel -100 -700\nwait 0.25\npointer up GamePanel -100 -700");
			// A plain wait measuring exactly 0 proves the dragon stands still after the finger
			// that slid in from x = 100 is lifted.
			Assert.Equal(0f, Ran(game, "wait 0.5"));

			Assert.Contains("sound: jump_sound", game.Run("key Z"));
			Assert.True(DragonAnimator.GetBool("isJumping"));
			// Touching a taperFloor counts as landing and clears isJumping.
			game.Run("touch Dragon taperFloor");
			Assert.False(DragonAnimator.GetBool("isJumping"));
			// A pointer at x = 300 with the trailing argument 1 also triggers a jump.
			Assert.Contains("sound: jump_sound", game.Run("pointer down GamePanel 300 -700 1\npointer up GamePanel 300 -700 1"));
			game.Run("touch Dragon taperFloor\nwait 3.8");
			// With no input after landing, idle turns on somewhere between 3.8 s and 4.1 s.
			Assert.False(DragonAnimator.GetBool("idle"));
			game.Run("wait 0.3");
			Assert.True(DragonAnimator.GetBool("idle"));
		}
	}

	[Fact]
	public void StarsLightTheBarAndTheShieldDomeExplodesBombs()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(3);
			Assert.Equal("star-off", Sprite("Star1Image"));
			Assert.Contains("sound: stars_sound", game.Run("touch Dragon coin"));
			Assert.Equal(1, Manager.currentLevelNumOfStars);
			Assert.Equal("star-on", Sprite("Star1Image"));
			// The bar width is a base of 70 plus the 387-unit span times the star fraction. One
			// star of the 5 the bar divides by gives 70 + 77.4 = 147.4, checked to three decimals.
			Assert.Equal(70f + 387f / 5f, GameObject.Find("StarsBarProgressImage").GetComponent<RectTransform>().sizeDelta.x, 3);

			Assert.Contains("sound: dome_sound", game.Run("touch Dragon shield\nwait 1"));
			Assert.True(GameObject.Find("ProtectiveDome").activeSelf);
			// With the dome up, touching a bomb plays the magic hit sound, removes the bomb clone
			// and does not end the game.
			string output = game.Run("touch Dragon bomb\nwait 1.5");
			Assert.Contains("sound: ball_hit_magic_sound", output);
			Assert.DoesNotContain("Game ended", output);
			Assert.Null(GameObject.Find("Bomb(Clone)"));
			game.Run("send GameScene OnRestartGame");
			// After the restart, the explosion is counted in playerData under world 0, level index
			// 3.
			Assert.Equal(1, Manager.playerData.worldsInfo[0].levels[3].explodeWithShield);
			// Three of four stars are short of the second star's 0.8 place: it stays off.
			game.StartLevel(2, "touch Dragon coin\ntouch Dragon coin\ntouch Dragon coin");
			Assert.Equal("star-off", Sprite("Star2Image"));
		}
	}

	[Fact]
	public void DyingCostsALifeAndRestartsWinningSavesStarsAndOpensTheNextLevel()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(1);
			Vector3 start = Dragon.transform.position;
			// The fall takes one life, leaving 9 of 10, and restarts the same level with the
			// dragon back at its start position.
			string output = game.Run(Fall + "screen");
			Assert.Contains("LivesText: 9", output);
			Assert.Equal(1, Manager.absoluteLevelIndex);
			Assert.Equal(start, Dragon.transform.position);
			Assert.True(GameObject.Find("Object002").GetComponent<Renderer>().enabled);

			game.Run("wait 1\ntouch Dragon coin\ntouch Dragon coin\ntouch Dragon coin\ntouch Dragon coin");
			Vector3 forward = Dragon.transform.forward;
			Assert.Contains("sound: level_end_success", game.Run("touch Dragon flag\nwait 1"));
			// The win turns the dragon. A dot product below 0.1 between the old and new forward
			// means a turn of at least about 84 degrees.
			Assert.True(Vector3.Dot(forward, Dragon.transform.forward) < 0.1f);
			Assert.NotEqual(start, Dragon.transform.position);
			game.Run("wait 2");
			// Two more seconds move play on to absoluteLevelIndex 2, running.
			Assert.Equal(2, Manager.absoluteLevelIndex);
			Assert.Equal(GameManager.GameState.GameRunning, Manager.gameState);
			// Start boots the game again, so these values come from the save file. Four coins gave
			// level index 1 two stars, and level index 2 is marked started.
			game.Start();
			Assert.Equal(2, Manager.playerData.worldsInfo[0].levels[1].numOfStars);
			Assert.True(Manager.playerData.worldsInfo[0].levels[2].started);
		}
	}

	[Fact]
	public void ThePauseMenuStopsTimeRestartsLeavesAndSavesTheToggles()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(12);
			Text timer = GameObject.Find("GameTimerText").GetComponent<Text>();
			string shown = timer.text;
			// Escape opens the pause canvas and sets timeScale to 0. The timer text and the
			// scene's AudioSource stop along with it.
			Assert.Contains("canvas: PausedGameCanvas", game.Run("key Escape\nwait 1.5\nscreen"));
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(shown, timer.text);
			Assert.False(GameObject.Find("GameScene").GetComponent<AudioSource>().isPlaying);
			game.Run("click ToggleSoundsImage\nclick ToggleMusicImage");
			Assert.Equal("pause-menu-bt-sounds-off", Sprite("ToggleSoundsImage"));
			Assert.Equal("pause-menu-bt-music-off", Sprite("ToggleMusicImage"));
			Assert.DoesNotContain("PausedGameCanvas", game.Run("click PlayButton\nwait 1.5\nscreen"));
			Assert.Equal(1f, Time.timeScale);
			Assert.NotEqual(shown, timer.text);

			// Restarting from the pause menu logs level_start_12 and leaves lives at 10, so a
			// restart costs no life.
			Assert.Contains("level_start_12", game.Run("click PauseButton\nclick RestartButton\nwait 1.5"));
			Assert.Equal(10, Lives);
			// The host's app pause command also shows the pause canvas.
			Assert.Contains("canvas: PausedGameCanvas", game.Run("app pause\nscreen"));
			Assert.Contains("canvas: LevelSelectionCanvas", game.Run("click LevelsButton\nwait 1.5\nscreen"));
			// The GameScript left behind must not count a second star nor take a second life.
			game.Run("click LevelBoxUI(Clone) 13\nwait 2\ntouch Dragon coin");
			Assert.Equal(1, Manager.currentLevelNumOfStars);
			game.Run(Fall);
			Assert.Equal(GameManager.GameState.GameRunning, Manager.gameState);
			Assert.Equal(9, Lives);
			// Restarting from the save file proves the sound and music toggles clicked in the
			// pause menu were stored.
			game.Start();
			Assert.False(Manager.playerData.general.soundsEnabled);
			Assert.False(Manager.playerData.general.musicEnabled);
		}
	}

	[Fact]
	public void WinningAWorldsLastLevelShowsFireworksAndContinuesToTheNextWorld()
	{
		using (GameRun game = new GameRun())
		{
			// Level index 14 is the last level of world one. Continuing shows Level 16, which is
			// index 15 and the first level of worldsInfo[1].
			game.StartLevel(14);
			string output = game.Run("touch Dragon flag\nwait 2.5\nscreen");
			Assert.Contains("sound: world_complete_music", output);
			// The screen dump lists each text as an indented name and value under its canvas line.
			Assert.Contains("canvas: WorldFinishedCanvas\n  Header: World completed!\n  ContinueButtonText: Next world\n", output);
			Assert.NotNull(GameObject.Find("Fireworks(Clone)"));
			Assert.True(Manager.playerData.worldsInfo[1].levels[0].started);
			output = game.Run("send GameScene OnUIContinueToNextWorld\nwait 1.5\nscreen");
			Assert.Contains("LevelNameText: Level 16", output);
			Assert.Equal(GameManager.GameState.GameRunning, Manager.gameState);
			Assert.Null(GameObject.Find("Fireworks(Clone)"));
		}
	}

	[Fact]
	public void TheSecondWorldLeadsToTheThirdAndTheLastOneBackToLevelSelection()
	{
		using (GameRun game = new GameRun())
		{
			// Index 29 ends world two, and continuing lands on index 30.
			game.StartLevel(29, "touch Dragon flag\nwait 2.5\nsend GameScene OnUIContinueToNextWorld\nwait 1.5");
			Assert.Equal(30, Manager.absoluteLevelIndex);
			// Index 44 is the last of the game's 45 levels. Its finish screen shows the
			// coming-soon text, and continuing goes back to level selection.
			string output = game.StartLevel(44, "touch Dragon flag\nwait 2.5\nscreen");
			Assert.Contains("ContinueButtonText: Oh yeah!\n  ComingSoonText: More worlds are coming soon", output);
			output = game.Run("send GameScene OnUIContinueToNextWorld\nwait 1.5\nscreen");
			Assert.Contains("scene: LevelSelectionScene", output);
			Assert.Contains("canvas: LevelSelectionCanvas", output);
		}
	}

	[Fact]
	public void ResizeTimerFastForwardAndJumperItems()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(7, "touch Dragon resizeSmall\nwait 0.6");
			// Each resize item takes effect over 0.6 s. The small one gives a scale of 1.3 and the
			// big one gives 2.
			Assert.Equal(1.3f, Dragon.transform.localScale.x, 3);
			game.Run("touch Dragon resizeBig\nwait 0.6");
			Assert.Equal(2f, Dragon.transform.localScale.x, 3);
			string output = game.StartLevel(12, "screen\ntouch Dragon timerItem\nscreen");
			Assert.Contains("GameTimerText: 0:19\n", output);
			// The timer item adds 10 s: 0:19 becomes 0:29, and the indicator shows +10.
			Assert.Contains("GameTimerText: 0:29\n  TimeItemIndicator: +10", output);
			// Fast forward: three times the speed for a second, slowing down for another, then still.
			game.StartLevel(9);
			// At three radians per second, 0.5 s covers about 1.5. The next 2 s add the rest of
			// the fast second plus the slowdown, about 3 in all.
			Assert.InRange(Ran(game, "touch Dragon fastForward\nwait 0.5"), 1.45f, 1.6f);
			Assert.InRange(Ran(game, "wait 2"), 2.8f, 3.1f);
			Assert.Equal(0f, Ran(game, "wait 0.5"));
			Assert.Contains("sound: boing_sound", game.StartLevel(8, "touch Dragon jumper"));
			Assert.True(DragonAnimator.GetBool("isJumping"));
			// The jumper launches at 1.5 times a 3.75 upward speed, which is 5.625.
			Assert.Equal(3.75f * 1.5f, Dragon.GetComponent<Rigidbody>().velocity.y, 3);
		}
	}

	[Fact]
	public void DyingAfterACheckpointRestartsThereWithItsStarsUntilNoLivesAreLeft()
	{
		using (GameRun game = new GameRun())
		{
			// The run is coin, checkpoint, coin, then a fall. One life is lost, and the restart
			// keeps only the star gathered before the checkpoint, with the dragon at tile 0, 5's
			// x.
			game.StartLevel(6, "touch Dragon coin\ntouch Dragon checkpoint\nwait 1\ntouch Dragon coin\n" + Fall);
			Assert.Equal(9, Lives);
			Assert.Equal(1, Manager.currentLevelNumOfStars);
			Assert.Equal(Tile(0, 5).transform.position.x, Dragon.transform.position.x, 3);
			Assert.Equal(0.69f, GameObject.Find("Flag").transform.localPosition.y, 3);
			// With one life left, the next fall returns to level selection and offers the popup
			// for more lives.
			Manager.playerData.energySystem.currentCount = 1;
			string output = game.Run(Fall + "wait 1.5\nscreen");
			Assert.Contains("scene: LevelSelectionScene", output);
			Assert.Contains("popup: Need more lives?", output);
		}
	}

	[Fact]
	public void ASideMovingTileCarriesTheDragonAndALevelCanFaceLeft()
	{
		using (GameRun game = new GameRun())
		{
			// Under the dragon's path the tile slides right and back; stepped on near its own place.
			game.StartLevel(19, "hold RightArrow 3.9");
			while (Tile(0, 6).angle < -4.8f) game.Run("wait 0.05");
			// Landing happens once tile 6's angle has reached -4.8 or more, polled in 0.05 s
			// steps.
			game.Run("touch Dragon taperFloor");
			float a = Angle(Dragon), t = Tile(0, 6).angle;
			game.Run("wait 0.5");
			Assert.InRange(Math.Abs(Tile(0, 6).angle - t), 0.1f, 1f);
			// Over 0.5 s the tile moves between 0.1 and 1 radian, and the dragon's angle changes
			// by the same amount to three decimals, so the tile carries it.
			Assert.Equal(Tile(0, 6).angle - t, Angle(Dragon) - a, 3);
			game.StartLevel(15);
			// Level index 15 starts facing against the way running right goes.
			Assert.True(FacingRight() < -0.99f);
		}
	}

	/// <summary>
	/// The angle is measured around the vertical axis through the origin as atan2(x, z). A position
	/// (0, y, 1) gives 0, and (1, y, 0) gives π/2.
	/// </summary>
	static float Angle(GameObject g)
	{
		return (float)Math.Atan2(g.transform.position.x, g.transform.position.z);
	}

	// How far the commands ran the dragon right around the tower (its angle falls), in radians.
	static float Ran(GameRun game, string commands)
	{
		float a = Angle(Dragon);
		game.Run(commands);
		// IEEERemainder wraps the difference into [-π, π]. Running right from -3.1 across the seam
		// to 3.1 therefore gives about 0.08 instead of -6.2.
		return (float)Math.IEEERemainder(a - Angle(Dragon), 2 * Math.PI);
	}

	// 1 facing the way running right goes, -1 the other way.
	static float FacingRight()
	{
		float a = Angle(Dragon);
		// Positions go as (sin a, cos a) times the radius, so the direction of falling angle is
		// (-cos a, 0, sin a). Its dot product with the unit forward vector is the cosine between
		// them.
		return Vector3.Dot(Dragon.transform.forward, new Vector3(-(float)Math.Cos(a), 0f, (float)Math.Sin(a)));
	}

	static TaperScript Tile(int floor, int tile)
	{
		// An out-of-range floor or tile index throws.
		return Manager.currentLevelData.floors[floor].taperParams[tile].taperScript;
	}

	static string Sprite(string name)
	{
		// This throws if no active object has that name.
		return GameObject.Find(name).GetComponent<Image>().sprite.name;
	}
}
