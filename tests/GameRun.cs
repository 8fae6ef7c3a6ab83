using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is one per process: tests start games one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game in this process as example/Program does, with its own data folder, and runs
/// host commands; each call returns what the game printed meanwhile.
/// </summary>
public sealed class GameRun : IDisposable
{
	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "tower-test-" + Guid.NewGuid().ToString("N"));

	public GameRun()
	{
		Directory.CreateDirectory(DataDir);
	}

	/// <summary>
	/// A fresh start: every object of an earlier start in this process is gone, the save file stays.
	/// The remote settings point at a closed port of this machine unless a test names a server.
	/// </summary>
	public string Start(string commands = "", string configUrl = "http://127.0.0.1:9/proj_config_enc.txt")
	{
		return Capture(() =>
		{
			Host.Reset();
			Application.persistentDataPath = DataDir;
			AppConfigurationScript.SERVER_CONF_URL = configUrl;
			Scenes.Register();
			Host.LoadFirstScene("LevelSelectionScene");
			RunLines(commands);
		});
	}

	/// <summary>
	/// A fresh start that enters level N (0-based across the worlds) as a player does: the levels
	/// before it won with three stars and it started, so level selection opens on its world, where
	/// its box is clicked.
	/// </summary>
	public string StartLevel(int level, string commands = "")
	{
		string output = Start("wait 1");
		for (int i = 0; i <= level; i++)
		{
			PlayerDataVO.LevelInfo info = Singleton<GameManager>.Instance.playerData.worldsInfo[i / Constants.NUM_OF_LEVELS_IN_WORLD].levels[i % Constants.NUM_OF_LEVELS_IN_WORLD];
			info.started = true;
			if (i < level) info.numOfStars = 3;
		}
		int inWorld = level % Constants.NUM_OF_LEVELS_IN_WORLD;
		string box = inWorld == Constants.NUM_OF_LEVELS_IN_WORLD - 1 ? "LevelBossBoxUI(Clone)" : "LevelBoxUI(Clone) " + (inWorld + 1);
		return output + Run("send OpeningScreensScene OnPlayPressed\nwait 1\nclick " + box + "\nwait 2\n" + commands);
	}

	public string Run(string commands)
	{
		return Capture(() => RunLines(commands));
	}

	static void RunLines(string commands)
	{
		foreach (string line in commands.Split('\n'))
		{
			if (!Commands.Run(line)) break;
		}
	}

	static string Capture(Action action)
	{
		TextWriter before = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(before);
		}
		return output.ToString();
	}

	public void Dispose()
	{
		Host.Reset();
		Directory.Delete(DataDir, true);
	}
}
