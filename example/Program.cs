// The console host: plays Unity's part for the game's scripts. It builds the scenes, loads the first
// one and then runs frames of 1/60 s between the commands read from standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) Application.persistentDataPath = args[++i];
			else if (args[i] == "--config-url" && i + 1 < args.Length) AppConfigurationScript.SERVER_CONF_URL = args[++i];
			else
			{
				Console.Error.WriteLine("usage: Example [--data DIR] [--config-url URL] < commands");
				return 2;
			}
		}
		Directory.CreateDirectory(Application.persistentDataPath);

		Scenes.Register();
		Host.LoadFirstScene("LevelSelectionScene");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Commands.Run(line)) break;
		}
		return 0;
	}
}
