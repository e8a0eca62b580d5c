// Starts the example's scenes on the engine stand-in for a test and gives input the way a user would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

	// The board's blobs, given no speed while still spawning so that they keep the places a test gives them.
	public static List<Blob> StillBlobs()
	{
		for (int i = 0; i < 300 && !Host.All<Blob>().Any(); i++)
		{
			Host.Step();
		}
		List<Blob> blobs = Host.All<Blob>().ToList();
		blobs.ForEach(b => b.speed = 0);
		Host.Run(7);
		return blobs;
	}
}
