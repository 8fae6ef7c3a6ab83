/*
 * Checks project classes through the effects they have via their callers. It covers the save file
 * round trip and its fallback on a garbled file, a floor's text serialization under a
 * comma-decimal culture, and the eased motion of a log element's body. The save test fills every
 * PlayerDataVO field with distinct values, saves, restarts and compares decrypted text. The log
 * test samples the body's z and its collider state every 0.01 s.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// The project's own classes through their callers: SimpleAES through the save file (GameManager.SaveData
// and LoadData), Easing through LogMovement.
public class ProjectClassesTests
{
	static PlayerDataVO Data { get { return Singleton<GameManager>.Instance.playerData; } }

	static string Plain(PlayerDataVO data)
	{
		// ConvertToXMLStr's output is decrypted here, so two PlayerDataVOs can be compared as
		// plain text.
		return SimpleAES.DecryptStringAES(data.ConvertToXMLStr(), AppConfigurationScript.SCREEN_SIZE_MAX);
	}

	[Fact]
	public void SaveFileKeepsEverythingAndAGarbageFileGivesTheDefaults()
	{
		using (GameRun game = new GameRun())
		{
			game.Start();
			PlayerDataVO p = Data;
			p.general.firstTimeParamsSentToServer = true;
			p.general.soundsEnabled = p.general.musicEnabled = p.general.signinToSocialAutomatically = false;
			p.achievements.gotIntoAboutPage = p.achievements.completeLevel27WithoutScratch = true;
			p.achievements.explodeWithShield = p.achievements.reachedLevel60 = p.achievements.allStar = true;
			p.rateUsSystem.enabled = false;
			p.rateUsSystem.userPressedYesOnRate = p.rateUsSystem.lastGameWon = true;
			p.rateUsSystem.lastTimeShown = DateTime.Now.ToBinary();
			p.rateUsSystem.minTimeForShowDays = 7;
			p.rateUsSystem.minGamesForShow = 3;
			p.rateUsSystem.numOfGamesSinceLastShown = 4;
			p.energySystem.enabled = false;
			p.energySystem.maxCount = 6;
			p.energySystem.fillRateMin = 2;
			p.energySystem.videoReward = 3;
			p.energySystem.currentCount = 1;
			p.energySystem.lastGrantTime = DateTime.Now.ToBinary();
			// Values vary by world and level so that swapped slots would change the text. For
			// example, world 1 level 2 gets 3 stars, started, no checkpoint, 2 explosions and
			// minStars 12.
			for (int w = 0; w < Constants.NUM_OF_WORLDS; w++)
			{
				for (int l = 0; l < Constants.NUM_OF_LEVELS_IN_WORLD; l++)
				{
					PlayerDataVO.LevelInfo level = p.worldsInfo[w].levels[l];
					level.numOfStars = (w + l) % 4;
					level.started = l % 2 == 0;
					level.usedCheckpoint = l % 3 == 0;
					level.explodeWithShield = l;
					level.minStars = w * 10 + l;
				}
			}
			// The snapshot is taken before SaveData, so the comparison is against what was in
			// memory.
			string saved = Plain(p);
			Singleton<GameManager>.Instance.SaveData();

			// Start reloads the data from the file that was just saved.
			Assert.Contains("Data loaded", game.Start());
			Assert.Equal(saved, Plain(Data));

			File.WriteAllText(LocalStorage.GetDocumentsFile(), "not a save file\n");
			Assert.Contains("Error loading data, using default data", game.Start());
			PlayerDataVO defaults = new PlayerDataVO();
			// userId is removed from both texts because it can differ between a fresh PlayerDataVO
			// and the loaded defaults.
			Assert.Equal(Plain(defaults).Replace(defaults.general.userId, ""), Plain(Data).Replace(Data.general.userId, ""));
		}
	}

	[Fact]
	public void AFloorWrittenOutReadsBackWithItsHeightsAndMovingTilesInACommaCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Under de-DE, 0.5 is written as 0,5. The text must still parse as JSON with three heights
		// and no ',]' left by a trailing separator.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			FloorDataVO floor = new FloorDataVO(3);
			floor.taperParams[0].height = 0.5f;
			floor.taperParams[1].moveParams = new TaperMoveParamsVO(1, (int)TaperUtils.MovementType.Up, 0f);
			floor.taperParams[1].moveParams.mMoveDirection = TaperUtils.MoveDirection.Down;
			string text = floor.convertToXMLStr();
			Assert.DoesNotContain(",]", text);
			SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(text);
			Assert.Equal(3, node["height"].Count);
			Assert.Equal(0.5f, node["height"][0].AsFloat);
			Assert.Equal(1, node["movingTapers"].Count);
			Assert.Equal((int)TaperUtils.MoveDirection.Down, node["movingTapers"][0]["md"].AsInt);
		}
		finally
		{
			// The culture is restored in finally so other tests keep their culture.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void LogBodyFollowsTheEasedInCurveStaysAndHitsOnlyWhileOut()
	{
		using (GameRun game = new GameRun())
		{
			game.Start();
			GameObject log = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("LogElement"));
			game.Run("wait 0.02");
			Transform body = log.transform.GetChild(0);
			Collider collider = body.GetComponent<Collider>();
			log.GetComponent<LogMovement>().setMoving(true, 0.5f);

			List<float> z = new List<float>();
			List<bool> hits = new List<bool>();
			string output = "";
			for (int i = 0; i < 180; i++)
			{
				output += game.Run("wait 0.01");
				z.Add(body.localPosition.z);
				hits.Add(collider.enabled);
			}

			// In: z = min + (max - min) * EaseIn(1 - t, Cubic), from -0.1 back to -0.48 in 1 s.
			int inStart = z.FindIndex(v => v < -0.11f);
			// The body starts moving back about 0.3 s after setMoving, so the first sample below
			// -0.11 falls at index 29 to 31.
			Assert.InRange(inStart, 29, 31);
			foreach (int k in new[] { 1, 15, 30, 45 })
			{
				// For example, k = 30 gives -0.48 + 0.38 × 0.125 = -0.4325.
				Assert.Equal(-0.48f + 0.38f * (float)Math.Pow(1 - k / 60.0, 3), z[inStart + k - 1], 3);
			}
			// The collider stays off through the whole in move and the stay.
			Assert.DoesNotContain(true, hits.GetRange(0, inStart + 120));
			Assert.Equal(-0.48f, z[inStart + 90], 3);

			// Out after a 1 s stay: the collider is on and z rises linearly to -0.1 in 0.1 s, then off.
			int outStart = hits.IndexOf(true);
			Assert.InRange(outStart, inStart + 120, inStart + 123);
			Assert.Contains("sound: log_out_sound", output);
			// Three samples into the out move, z is -0.48 + 0.38 × 3/6 = -0.29.
			Assert.Equal(-0.48f + 0.38f * 3 / 6, z[outStart + 3], 3);
			// The collider is on for 7 samples and then off again.
			Assert.Equal(7, hits.FindAll(h => h).Count);
			Assert.False(hits[outStart + 7]);
		}
	}
}
