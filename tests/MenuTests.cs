// Start-up, main menu, options, instructions, credits, high scores and the pause menu, through the example's scenes.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// The button labels as they appear in the text screen; AssertMainMenu requires every one of
	/// them.
	/// </summary>
	static readonly string[] MainMenu = { "[Options]", "[Challenge]", "[Score Attack]", "[Instructions]", "[Credits]", "[High Scores]", "[Quit]" };

	static void AssertMainMenu()
	{
		foreach (string button in MainMenu)
		{
			Assert.Contains(button, Play.Screen);
		}
	}

	static int Count(string text, string part)
	{
		// Splitting yields one more piece than there are matches. For example, "aXa" split on "a"
		// gives three pieces, so the count is 2.
		return text.Split(part).Length - 1;
	}

	[Fact]
	public void StartUpInitsAnalyticsAfterOneSecondThenShowsTheMainMenu()
	{
		Play.Boot();
		Assert.Contains("Analytics: CurrentLocale", Play.Log);
		Assert.Equal(1, PlayerPrefs.GetInt("AchievementUpdateFromSave", 0));
		AssertMainMenu();

		// The boot already logged one Init. After a restart the next Init comes one second in, so
		// it is still missing at 0.9 s and present at 1.1 s.
		Host.Start(Scenes.Build);
		Host.Run(0.9f);
		Assert.Equal(1, Count(Play.Log, "Analytics: Init"));
		Host.Run(0.2f);
		Assert.Equal(2, Count(Play.Log, "Analytics: Init"));
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void MainMenuButtonOpensItsScreenAfterTheExitAnimationAndEscapeQuits()
	{
		Play.Boot();
		// At 0.2 s after the tap the menu is still showing its exit animation. One second later
		// the credits screen has replaced it.
		Play.Tap("Credits", 0.2f);
		Assert.Contains("[Challenge]", Play.Screen);
		Assert.DoesNotContain("Made by the studio team", Play.Screen);
		Play.Wait(1);
		Assert.DoesNotContain("[Challenge]", Play.Screen);
		Assert.Contains("Made by the studio team", Play.Screen);

		// The first Escape goes from credits back to the main menu. A second Escape on the main
		// menu requests quit.
		Play.Key(KeyCode.Escape);
		AssertMainMenu();
		Assert.False(Host.QuitRequested);
		Play.Key(KeyCode.Escape);
		Assert.True(Host.QuitRequested);
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void OptionsStepAndSaveTheVolumeAndTheHolidayToggleSwitchesTheBlobs()
	{
		Play.Boot();
		Play.Tap("Options", 1);
		// The volume starts at 100% and "+" stays there. Eleven "-" taps stop at 0% rather than
		// going below, and seven "+" taps then give 70%, which makes each step 10%.
		Play.Tap("+", 0.1f);
		Assert.Contains("  100%", Play.Screen);
		for (int i = 0; i < 11; i++)
		{
			Play.Tap("-", 0.1f);
		}
		Assert.Contains("  0%", Play.Screen);
		for (int i = 0; i < 7; i++)
		{
			Play.Tap("+", 0.1f);
		}
		Assert.Contains("  70%", Play.Screen);
		Assert.Contains("[Holiday blobs] [ ]", Play.Screen);
		Play.Tap("Holiday blobs", 0.1f);
		Assert.Contains("[Holiday blobs] [x]", Play.Screen);
		Assert.Equal(1, PlayerPrefs.GetInt("SHOW_HOLIDAY_CONTENT", 0));
		Play.Tap("Back", 1);
		AssertMainMenu();
		// Volume is saved as the step count 7. After a reboot that keeps saves, it is read back as
		// a listener volume of 0.7.
		Assert.Equal(7, PlayerPrefs.GetInt("Volume", -1));

		Play.Boot(keepSaves: true);
		Assert.Equal(0.7f, AudioListener.volume, 3);
		// Six seconds let the challenge board spawn. With the holiday flag saved, every blob's
		// name starts with "Holiday".
		Play.Tap("Challenge", 6);
		Blob[] blobs = Host.All<Blob>().ToArray();
		Assert.NotEmpty(blobs);
		Assert.All(blobs, b => Assert.StartsWith("Holiday", b.name));
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void InstructionsPagesWrapAroundAndBackOrEscapeReturn()
	{
		Play.Boot();
		Play.Tap("Instructions", 1);
		string first = Play.Screen;
		Assert.Contains("[Back]", first);
		// Three More taps return to the first page, so the instructions wrap around after three
		// pages.
		Play.Tap("More", 1);
		Assert.NotEqual(first, Play.Screen);
		Play.Tap("More", 1);
		Play.Tap("More", 1);
		Assert.Equal(first, Play.Screen);
		Play.Tap("Back", 1);
		AssertMainMenu();

		Play.Tap("Instructions", 1);
		Play.Key(KeyCode.Escape, 1);
		AssertMainMenu();
		// Escape also closes the instructions, and no page button is left on screen.
		Assert.DoesNotContain("[More]", Play.Screen);
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void CreditsOpenTheUrlAndBackReturns()
	{
		Play.Boot();
		Play.Tap("Credits", 1);
		// Tapping the link label opens it through the platform's URL call, which shows up in the
		// log.
		Play.Tap("http://www.studio.example", 0.1f);
		Assert.Contains("OpenURL: http://www.studio.example", Play.Log);
		Play.Tap("Back", 1);
		AssertMainMenu();
		Assert.DoesNotContain("studio.example]", Play.Screen);
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void HighScoresShowTheSavedFiveBestWithDatesOrNone()
	{
		Play.Boot();
		Play.Tap("High Scores", 1);
		Assert.Contains("No high scores yet", Play.Screen);

		int[] scores = { 12000, 9500, 700, 300, 20 };
		// Five dates a day apart, the newest paired with the best score. The JSON uses
		// invariant-culture dates, the way the scores are saved, and the screen shows them in the
		// short "g" pattern.
		DateTime[] dates = scores.Select((s, i) => new DateTime(2026, 3, 14 - i, 10, 0, 0)).ToArray();
		string json = "[" + string.Join(",", scores.Select((s, i) => "{\"score\":" + s + ",\"date\":\"" + dates[i].ToString(System.Globalization.CultureInfo.InvariantCulture) + "\"}")) + "]";
		PlayerPrefs.SetString("HighScores", json);
		PlayerPrefs.Save();
		Play.Boot(keepSaves: true);
		Play.Tap("High Scores", 1);
		// Scores are shown with thousands separators, in the order they were saved.
		Assert.Contains("12,000 | 9,500 | 700 | 300 | 20", Play.Screen);
		Assert.Contains(string.Join(" | ", dates.Select(d => d.ToString("g"))), Play.Screen);
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void PauseMenuContinuesOpensOptionsAndQuitsWithoutUsingTheTouch()
	{
		Play.Boot();
		Play.Tap("Challenge", 6);
		// Back during play opens the pause menu instead of leaving the game.
		Play.Tap("Back", 1);
		Assert.Contains("Paused", Play.Screen);
		Assert.Contains("[Quit]", Play.Screen);
		Assert.Contains("[Options]", Play.Screen);
		// The tap on Continue must not reach the board. So no explosion appears, and the challenge
		// touch display still uses the TouchOne material.
		Play.Tap("Continue", 1.5f);
		Assert.DoesNotContain("Paused", Play.Screen);
		Assert.Empty(Host.All<Explosion>());
		Assert.StartsWith("TouchOne", TouchDisplayManager.Instance.touchDisplayObjectChallenge.GetComponent<Renderer>().material.name);

		// Escape also pauses the game. Options opened from the pause menu returns to it on
		// Continue.
		Play.Key(KeyCode.Escape, 1);
		Play.Tap("Options", 1);
		Assert.Contains("Volume", Play.Screen);
		Play.Tap("Continue", 1);
		Assert.Contains("Paused", Play.Screen);
		Play.Tap("Quit", 1);
		// Quit leaves the board at once, but the main menu appears only after about four more
		// seconds, with every blob gone.
		Assert.DoesNotContain("[Challenge]", Play.Screen);
		Play.Wait(4);
		AssertMainMenu();
		Assert.Empty(Host.All<Blob>());
		Assert.DoesNotContain("LogException", Play.Log);
	}
}
