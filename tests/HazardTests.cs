/*
 * Checks the game's hazards end to end: each test starts a level through GameRun, feeds it script
 * lines (wait, touch, untouch, move, hold, screen) and asserts on the text Run returns and on live
 * objects taken from Host.AllObjects. Positions and angles are sampled before and after a wait to
 * prove motion, and log lines are counted to prove that events fired or stayed silent. Lost lives
 * are read from the LivesText line of a screen dump. Find and the polling helper see only active
 * objects.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class HazardTests
{
	/// <summary>
	/// Gives the first active object with that name, or null; an inactive object of the same name
	/// is skipped, so a hidden leftover never shadows a live one.
	/// </summary>
	static GameObject Find(string name)
	{
		return Host.AllObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	/// <summary>
	/// The floor is child 0 of taperObject plus the tile number, e.g. taperObject5 for tile 5; with
	/// no such active object Find gives null and this throws.
	/// </summary>
	static Transform TileFloor(int tile)
	{
		return Find("taperObject" + tile).transform.GetChild(0);
	}

	/// <summary>
	/// The text is escaped so it counts as a literal, not a pattern; matches don't overlap, so "aa"
	/// is found once in "aaa".
	/// </summary>
	static int Count(string output, string text)
	{
		return Regex.Matches(output, Regex.Escape(text)).Count;
	}

	/// <summary>
	/// Atan2(x, z) in radians about the vertical axis, 0 along +z and rising towards +x: a point at
	/// (1, y, 1) gives about 0.785. Results lie in -π..π, so a move across -z would jump by 2π.
	/// </summary>
	static float Angle(GameObject g)
	{
		return (float)System.Math.Atan2(g.transform.position.x, g.transform.position.z);
	}

	// Waits until the oldest ball is out of its wall and rolling.
	static GameObject RollingBall(GameRun game)
	{
		// At most 100 waits of 0.05 s, about 5 s of game time, before the test fails.
		for (int i = 0; i < 100; i++)
		{
			GameObject ball = Find("BadBall(Clone)");
			if (ball != null && ball.GetComponent<Collider>().enabled) return ball;
			game.Run("wait 0.05");
		}
		throw new Xunit.Sdk.XunitException("no rolling ball");
	}

	static string Lives(GameRun game)
	{
		// First line of the screen dump holding LivesText, trimmed so the exact compares ignore
		// indentation; First throws if the line is missing.
		return game.Run("screen").Split('\n').First(l => l.Contains("LivesText:")).Trim();
	}

	[Fact]
	public void BadBallsComeOutRollSinkAtExitsVanishOnTheFloorAndKill()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(20);
			GameObject first = RollingBall(game);
			// Out of the entry tile (floor 1, tile 8), rolling down the spiral towards the exit.
			float start = Angle(first);
			Assert.InRange(start, 0.78f, 0.86f);
			game.Run("wait 0.4");
			// In 0.4 s the angle rose by 0.15 to 0.25 rad, so the ball rolls, and in the positive
			// direction.
			Assert.InRange(Angle(first) - start, 0.15f, 0.25f);
			game.Run("touch BadBall(Clone) taperObject2\nwait 0.6");
			// first is a held reference, so this passes only through GameObject's own ==, which,
			// as with UnityEngine.Object, counts a destroyed object as null.
			Assert.True(first == null);

			GameObject second = RollingBall(game);
			game.Run("touch BadBall(Clone) FloorPlane");
			Assert.True(second == null);

			RollingBall(game);
			Assert.Contains("Character collision with ball", game.Run("touch Dragon badBall\nwait 0.1"));
			// The rock poof is a one-shot sprite sheet: shown, then hidden at its last tile.
			Renderer rockPoof = Find("rock_poof").GetComponent<Renderer>();
			Assert.True(rockPoof.enabled);
			game.Run("wait 0.5");
			Assert.False(rockPoof.enabled);
			game.Run("wait 0.6");
			Assert.Equal("LivesText: 9", Lives(game));
		}
	}

	[Fact]
	public void FloatingBombKillsAndAFallEndsInAPoof()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(5);
			Transform bomb = Find("Bomb(Clone)").transform;
			float y = bomb.localPosition.y;
			Vector3 rotation = bomb.eulerAngles;
			game.Run("wait 1.5");
			// After 1.5 s the height has changed but stays within 0.06 of 0.3, and the bomb has
			// turned.
			Assert.NotEqual(y, bomb.localPosition.y);
			Assert.InRange(bomb.localPosition.y, 0.3f - 0.06f, 0.3f + 0.06f);
			Assert.NotEqual(rotation, bomb.eulerAngles);

			Assert.Contains("Character touched bomb", game.Run("touch Dragon bomb\nwait 1.1"));
			Assert.Equal("LivesText: 9", Lives(game));

			// The bomb's loss is counted before this fall; the second loss shows as 8, so losses
			// add up within a run.
			game.Run("wait 1.5");
			Assert.Contains("Character is falling", game.Run("move Dragon 0 -1 0"));
			Assert.NotNull(Find("poof_animation"));
			game.Run("wait 0.6");
			Assert.Equal("LivesText: 8", Lives(game));
			Assert.Null(Find("poof_animation"));
		}
	}

	[Fact]
	public void LogThrowsTheDragonAtTheCameraAndTheGlassBreaks()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(21);
			// Polls up to 100 times 0.05 s for a LogBody with an enabled collider; it never fails
			// itself, the touch below does.
			for (int i = 0; i < 100 && !Host.AllObjects.Any(g => g.name == "LogBody" && g.GetComponent<Collider>().enabled); i++)
				game.Run("wait 0.05");
			Assert.Contains("Character hit log", game.Run("touch Dragon LogBody"));
			Assert.Contains("sound: broken_glass_sound", game.Run("touch Dragon MainCamera"));
			Assert.True(Find("BrokenGlassImage").GetComponent<UnityEngine.UI.Image>().enabled);
			game.Run("wait 2.1");
			Assert.Equal("LivesText: 9", Lives(game));
			Assert.False(Find("BrokenGlassImage").GetComponent<UnityEngine.UI.Image>().enabled);
		}
	}

	[Fact]
	public void GhostAppearsAfterItsDelayChasesAndShoots()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(26, "hold RightArrow 1.6");
			// The ghost is absent 0.9 s after the floor touch but present by 1.6 s.
			Assert.Contains("Starting ghost creation (Index = 3)", game.Run("touch Dragon taperFloor\nwait 0.9"));
			Assert.Null(Find("Ghost(Clone)"));
			game.Run("wait 0.7");
			GameObject ghost = Find("Ghost(Clone)");
			Assert.NotNull(ghost);
			Assert.NotNull(Find("Character"));
			Vector3 position = ghost.transform.position;
			Assert.Contains("Adding fire to ghost", game.Run("wait 1"));
			Assert.True(Vector3.Distance(position, ghost.transform.position) > 0.3f);
			Transform fireball = Find("GhostFireball(Clone)").transform;
			position = fireball.position;
			game.Run("wait 0.2");
			Assert.True(Vector3.Distance(position, fireball.position) > 0.2f);
			Assert.Contains("Character touched fireball", game.Run("touch Dragon fireBall"));
			game.Run("wait 0.6");
			Assert.Equal("LivesText: 9", Lives(game));
		}
	}

	[Fact]
	public void ToggleTriggerSwitchesTheSpitterAndTheLog()
	{
		using (GameRun game = new GameRun())
		{
			string on = game.StartLevel(28, "wait 3.5");
			Assert.True(Count(on, "Adding fire to fire spitter") > 0);
			// The fireball flies, its texture animated.
			FieldInfo frame = typeof(AnimatedTextureUV).GetField("_lastIndex", BindingFlags.Instance | BindingFlags.NonPublic);
			AnimatedTextureUV flame = Find("GhostFireball(Clone)").GetComponent<AnimatedTextureUV>();
			object before = frame.GetValue(flame);
			Vector3 position = flame.transform.position;
			game.Run("wait 0.1");
			Assert.NotEqual(before, frame.GetValue(flame));
			Assert.True(Vector3.Distance(position, flame.transform.position) > 0.05f);

			// Two touches in one batch give a single "Triggered element # 2", so the second does
			// not trigger again; the 3 s wait then shows spitter and log both quiet.
			string off = game.Run("hold RightArrow 0.8\ntouch Dragon triggerElement\ntouch Dragon triggerElement\nwait 3");
			Assert.Equal(1, Count(off, "Triggered element # 2"));
			Assert.Contains("FireSpitter trigger deactivated", off);
			Assert.Contains("log trigger deactivated", off);
			Assert.Equal(0, Count(off, "Adding fire to fire spitter"));
			Assert.Equal(0, Count(off, "sound: log_out_sound"));

			on = game.Run("touch Dragon triggerElement\nwait 3");
			Assert.Contains("Log trigger activated", on);
			Assert.True(Count(on, "Adding fire to fire spitter") > 0);
			Assert.Contains("sound: log_out_sound", on);

			// Fireballs that live longer than the spitter's interval each fly on their own.
			Find("FireSpitter(Clone)").transform.parent.GetComponent<TaperScript>().mTaperParams.fireSpitterParams.duration = 3f;
			// Steps of 0.05 s until two shots are logged; there is no cap, so the test would not
			// end if the spitter never fired.
			for (int shots = 0; shots < 2; )
				if (game.Run("wait 0.05").Contains("Adding fire to fire spitter")) shots++;
			game.Run("wait 0.5");
			GameObject[] fireballs = Host.AllObjects.Where(g => g.name == "GhostFireball(Clone)" && g.activeInHierarchy).ToArray();
			float[] angles = fireballs.Select(Angle).ToArray();
			game.Run("wait 0.25");
			Assert.Equal(2, fireballs.Length);
			for (int i = 0; i < fireballs.Length; i++)
				Assert.InRange(System.Math.Abs(Angle(fireballs[i]) - angles[i]), 0.2f, 0.3f);
		}
	}

	[Fact]
	public void OneShotTriggerStartsTheMovingTileOnce()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(27, "wait 1");
			Transform tile = TileFloor(5);
			Assert.Equal(0f, tile.localPosition.y);
			Assert.Contains("TaperMove trigger activated", game.Run("hold RightArrow 0.8\ntouch Dragon triggerElement\nwait 0.5"));
			Assert.InRange(tile.localPosition.y, 0.5f, 1.5f);
			// After the move, a second touch triggers nothing.
			Assert.DoesNotContain("Triggered element", game.Run("wait 1.2\ntouch Dragon triggerElement"));
		}
	}

	[Fact]
	public void VanishingTileShakesAndFalls()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(10, "hold RightArrow 1.6");
			Transform tile = TileFloor(3);
			Assert.Contains("Starting taper vanish (Index = 3)", game.Run("touch Dragon taperFloor\nwait 0.5"));
			// Half a second in, the shaking tile has dropped to between -0.25 and -0.15.
			Assert.InRange(tile.localPosition.y, -0.25f, -0.15f);
			Assert.Contains("Taper vanish finished (Index = 3)", game.Run("wait 0.8"));
			Assert.False(tile.GetComponent<Renderer>().enabled);
			Assert.False(tile.GetComponent<Collider>().enabled);
		}
	}

	[Fact]
	public void WallBlocksUntilLeft()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(4, "hold RightArrow 2.8\ntouch Dragon wall");
			Transform dragon = Find("Dragon").transform;
			Vector3 blocked = dragon.position;
			game.Run("hold RightArrow 1");
			// An exact compare: holding right for 1 s against the wall must not move the dragon at
			// all.
			Assert.Equal(blocked, dragon.position);
			game.Run("untouch Dragon wall\nhold RightArrow 0.5");
			Assert.NotEqual(blocked, dragon.position);
		}
	}

	[Fact]
	public void CollapseAndWeatherStartFromTheirFloors()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.StartLevel(39, "wait 1");
			// Collapse from floor 1, dust from floor 2.
			Assert.Contains("sound: earthquake_sound", output);
			Assert.True(Find("towerGameObject").transform.localPosition.y < -0.05f);
			Assert.Null(Find("Weather_DustStorm"));
			game.Run("move Dragon 0 3.5 0");
			Assert.NotNull(Find("Weather_DustStorm"));
		}
	}

	[Fact]
	public void TimeLimitCountsDownTicksAndKills()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.StartLevel(11);
			// Either 0:08 or 0:09, as some time passes before the dump.
			Assert.Matches("GameTimerText: 0:0[89]", game.Run("screen"));
			// Polls in 0.5 s steps, up to 15 s, adding each output so the tick count covers the
			// whole countdown.
			for (int i = 0; i < 30 && !output.Contains("Time ended"); i++)
				output += game.Run("wait 0.5");
			Assert.Equal(5, Count(output, "sound: click_tick_sound"));
			Assert.Contains("sound: buzzer_sound", output);
			string screen = game.Run("screen");
			Assert.Contains("GameTimerText: 0:00", screen);
			Assert.Contains("TimeOverText:", screen);
			game.Run("wait 1.2");
			Assert.Equal("LivesText: 9", Lives(game));
		}
		// The level after a timed one shows no timer.
		using (GameRun game = new GameRun())
		{
			game.StartLevel(12, "touch Dragon flag\nwait 4");
			Assert.DoesNotContain("GameTimerText", game.Run("screen"));
		}
	}

	[Fact]
	public void CoinsSpinAndFastForwardArrowsLightInTurn()
	{
		using (GameRun game = new GameRun())
		{
			game.StartLevel(9);
			Transform coin = Find("Coin(Clone)").transform;
			float yaw = coin.eulerAngles.y;
			game.Run("wait 0.25");
			// 200 degrees a second, turning the negative way.
			Assert.InRange((yaw - coin.eulerAngles.y + 360f) % 360f, 40f, 60f);

			Color lit = new Color(190f / 256f, 1f, 61f / 256f);
			string order = "";
			// 72 steps of 0.0167 s, about 1.2 s. An arrow is appended only when lit and not
			// already last, so a light held over several frames counts once and "123" means three
			// lightings in that order.
			for (int i = 0; i < 72; i++)
			{
				game.Run("wait 0.0167");
				for (int arrow = 1; arrow <= 3; arrow++)
					if (Find("Arrow" + arrow).GetComponent<Renderer>().material.color == lit && !order.EndsWith(arrow.ToString()))
						order += arrow;
			}
			Assert.Contains("123", order);
		}
	}
}
