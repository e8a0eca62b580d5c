/*
 * Records the game's usage events. With no analytics service here, each event is written to the
 * log as "Analytics: <event> <name>=<value> ...".
 */
using System.Globalization;
using UnityEngine;

public static class Analytics
{
	public static void Init()
	{
		Record("Init");
	}

	public static void StatRecordCurrentLocale()
	{
		Record("CurrentLocale locale=" + CultureInfo.CurrentCulture.Name);
	}

	public static void StatRecordMainMenuButtonPress(string button)
	{
		Record("MainMenuButtonPress button=" + button);
	}

	/// <summary>
	/// won is 1 when the level's target was reached, else 0.
	/// </summary>
	public static void StatRecordChallengeModeStatus(int level, int won)
	{
		Record("ChallengeModeStatus level=" + level + " won=" + won);
	}

	public static void StatRecordScoreAttackModeStatus(int score, int nextCheckpoint)
	{
		Record("ScoreAttackModeStatus score=" + score + " nextCheckpoint=" + nextCheckpoint);
	}

	static void Record(string stat)
	{
		Debug.Log("Analytics: " + stat);
	}
}
