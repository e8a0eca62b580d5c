// The start: loads scene 0 on the engine stand-in, then reads commands from standard input until quit, printing the screen after each.
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Host.PlayerPrefsPath = "playerprefs.txt";
		Host.Start(Scenes.Build);
		Host.Run(0.05f);
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			Commands.Run(line);
			Console.WriteLine(Commands.Screen());
		}
	}
}
