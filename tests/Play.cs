// Starts the example's scenes on the engine stand-in for a test and gives input the way a user would.
using System;
using System.IO;
using UnityEngine;

static class Play
{
	public static readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "blobs-test-prefs.txt");
	static StringWriter log;

	// A fresh start with no saves (unless keepSaves), seeded, past the loading second and into the main menu.
	public static void Boot(bool keepSaves = false, int seed = 1)
	{
		if (!keepSaves)
		{
			File.Delete(PrefsPath);
		}
		log = new StringWriter();
		Console.SetOut(log);
		Host.PlayerPrefsPath = PrefsPath;
		UnityEngine.Random.InitState(seed);
		Host.Start(Scenes.Build);
		Host.Run(3);
	}

	public static string Log
	{
		get { return log.ToString(); }
	}

	public static string Screen
	{
		get { return Commands.Screen(); }
	}

	public static void Tap(string label, float wait = 2)
	{
		Commands.Run("tap " + label);
		Host.Run(wait);
	}

	public static void Key(KeyCode key, float wait = 2)
	{
		Host.Key(key);
		Host.Run(wait);
	}

	public static void Wait(float seconds)
	{
		Host.Run(seconds);
	}
}
