// Score Attack and Blast, each played to its end through the example's scenes, and the rules they rest on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ScoreAttackBlastTests
{
	// Taps the first idle blob whenever the board has waited still for a touch, until the game-over screen shows;
	// returns the taps. batch gets each exploding batch's size, whether it cleared the board and its chain level;
	// earned counts the touches that popped 75 % of their board.
	static int PlayToGameOver(Action<int, bool, int> batch, out int earned)
	{
		// Blobs already counted as dead. HashSet.Add returns false for a repeat, so each blob is
		// counted once, in the first frame it is seen not Alive.
		HashSet<Blob> dead = new HashSet<Blob>();
		int taps = 0, still = 0, board = 0, popped = 0, level = 0;
		earned = 0;
		// The loop stops at the game-over screen or after 150 seconds' worth of frames at 60 per
		// second.
		for (int frame = 0; frame < 60 * 150 && !Host.All<TwoButtonMenuScreen>().Any(); frame++)
		{
			Host.Step();
			List<Blob> blobs = Host.All<Blob>().ToList();
			int died = blobs.Count(b => !b.Alive && dead.Add(b));
			if (died > 0)
			{
				popped += died;
				if (batch != null)
				{
					// level counts batches since the last tap, so a chain's first batch is level
					// 1. cleared is true when no blob on the board is left alive.
					batch(died, blobs.All(b => !b.Alive), ++level);
				}
			}
			// The board counts as waiting only when every blob is alive and shows the idle
			// behaviour. Any explosion or spawning blob resets the still count to 0.
			bool waiting = blobs.Count > 0 && blobs.All(b => b.Alive && b.renderableTransform != null && b.renderableTransform.GetComponent<BlobSpriteBehaviourIdle>() != null);
			still = waiting ? still + 1 : 0;
			if (still == 120)
			{
				// After 120 still frames the previous touch is settled. It earns a point if it
				// popped at least 75 % of the board it was made on, rounded half to even; a board
				// of 10 needs round(7.5) = 8. The taps > 0 guard stops the empty starting board (0
				// >= 0) from earning.
				earned += taps > 0 && popped >= Math.Round(0.75 * board, MidpointRounding.ToEven) ? 1 : 0;
				board = blobs.Count;
				popped = level = still = 0;
				// The first blob's world position is turned into a screen point and rounded to
				// whole pixels before the tap.
				Vector3 p = Camera.main.WorldToScreenPoint(blobs[0].transform.position);
				Host.Tap(new Vector2(Mathf.Round(p.x), Mathf.Round(p.y)));
				taps++;
			}
		}
		// The last touch before game over is settled here, because no still period follows it.
		earned += popped >= Math.Round(0.75 * board, MidpointRounding.ToEven) ? 1 : 0;
		Host.Run(1);
		return taps;
	}

	static int GrownTouches()
	{
		// Counts the Score Attack touch displays that are grown past half scale and use the
		// TouchOne material.
		return TouchDisplayManager.Instance.touchDisplayObjectsScoreAttack.Count(t =>
			t.transform.localScale.x > 0.5f && t.GetComponent<Renderer>().sharedMaterial.name.StartsWith("TouchOne"));
	}

	// The saved high-score table, "score date" per entry in saved order.
	static string[] SavedHighScores()
	{
		// The saved value decodes to a MiniJson array of hashtables. Score and date are joined as
		// they were stored, in saved order.
		return ((ArrayList)MiniJson.Decode(PlayerPrefs.GetString("HighScores"))).Cast<Hashtable>().Select(h => h["score"] + " " + h["date"]).ToArray();
	}

	static int LiveBlobs()
	{
		return Host.All<Blob>().Count(b => b.Alive);
	}

	[Fact]
	public void ScoreAttackPlaysToGameOverAndSavesTheHighScore()
	{
		Play.Boot();
		Play.Tap("Score Attack", 1);
		Assert.Contains("Score: 0 | Checkpoint: 50\n  Score Attack\n  Next checkpoint at 50", Play.Screen);
		Play.Wait(2);
		// Two seconds in, five touch displays are grown and the first board holds four live blobs.
		Assert.Equal(5, GrownTouches());
		Assert.Equal(4, LiveBlobs());

		int earned;
		int taps = PlayToGameOver(null, out earned);
		Match over = Regex.Match(Play.Screen, "Game over\n  Score: (\\d+) \\| New high score!");
		Assert.True(over.Success, Play.Screen);
		// The run takes five touches plus one for each touch that earned, so taps equals 5 +
		// earned.
		Assert.Equal(5 + earned, taps);
		// The saved table holds a single entry, and it starts with the score shown.
		Assert.StartsWith(over.Groups[1].Value + " ", Assert.Single(SavedHighScores()));

		Play.Tap("Back");
		Play.Tap("High Scores");
		Assert.Contains("High Scores\n  " + over.Groups[1].Value + "\n", Play.Screen);
		// Once the game is left, no touch display stays grown.
		Assert.Equal(0, GrownTouches());
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void ASavedCheckpointOffersContinueBackAndStartOverAndACrossedOneIsSaved()
	{
		Play.Boot(false, 24);
		// A checkpoint saved before Score Attack opens makes the mode first show the choice
		// screen.
		PlayerPrefs.SetInt("ChallengeCheckpoint", 50);
		Play.Tap("Score Attack");
		Assert.Contains("Score Attack\n  Saved checkpoint: 50 |  | Next checkpoint at 100", Play.Screen);
		Play.Tap("Continue", 3);
		Assert.Contains("Score: 50 | Checkpoint: 100", Play.Screen);
		// Continuing from 50 starts with 19 live blobs here, against 4 on a fresh start.
		Assert.Equal(19, LiveBlobs());
		int earned;
		// A run continued from 50 takes more taps than a fresh run's 5 + earned. Crossing 100
		// saves 100 as the new checkpoint.
		Assert.True(PlayToGameOver(null, out earned) > 5 + earned);
		Assert.Equal(100, PlayerPrefs.GetInt("ChallengeCheckpoint"));

		Play.Tap("Retry");
		// Retry shows the choice again, now from 100 with the next checkpoint at 200.
		Assert.Contains("Saved checkpoint: 100 |  | Next checkpoint at 200", Play.Screen);
		Play.Tap("Back");
		Assert.Contains("[Score Attack]", Play.Screen);
		Play.Tap("Score Attack");
		// Start over leaves the saved checkpoint aside and begins at 0 with the four-blob board.
		Play.Tap("Start over", 3);
		Assert.Contains("Score: 0 | Checkpoint: 50", Play.Screen);
		Assert.Equal(4, LiveBlobs());
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void QuittingDuringAChainReactionLeavesTheBlobsThatAreLeavingUnhit()
	{
		// Seed 3 gives the second blob a short delay before it leaves, so it is leaving when the first one's
		// explosion reaches it.
		Play.Boot(false, 3);
		Play.Tap("Score Attack", 0);
		List<Blob> blobs = Play.StillBlobs();
		// A line 1.5 apart: the touch pops the first, whose explosion reaches the second after the quit.
		for (int i = 0; i < blobs.Count; i++)
		{
			// Puts the blobs in a row at x = -2.5, -1, 0.5 and so on, each 1.5 from the next,
			// keeping each blob's own z.
			blobs[i].transform.position = new Vector3(-2.5f + 1.5f * i, 0, blobs[i].transform.position.z);
		}
		// The touch lands at x = -3.5, one unit left of the first blob; 0.1 s later the pause menu
		// is opened and Quit is tapped.
		Host.Tap(Camera.main.WorldToScreenPoint(new Vector2(-3.5f, 0)));
		Play.Key(KeyCode.Escape, 0.1f);
		Play.Tap("Quit", 6);
		// ExplosionLevel is still -1 for the second blob, so the first blob's explosion did not
		// hit it.
		Assert.Equal(-1, blobs[1].ExplosionLevel);
		Assert.Contains("[Score Attack]", Play.Screen);
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void CheckpointsRoundDownToFiftiesAndLieAtLeastFiftyAbove()
	{
		// A start of 0 gives 50 and a start of 3 gives 53, both exactly 50 above. Starts of 50,
		// 100 and 2000 lie 50, 100 and 850 below their checkpoints.
		Assert.Equal(50, GameControllerScoreAttack.GetCheckpointForStartScore(0));
		Assert.Equal(53, GameControllerScoreAttack.GetCheckpointForStartScore(3));
		Assert.Equal(100, GameControllerScoreAttack.GetCheckpointForStartScore(50));
		Assert.Equal(200, GameControllerScoreAttack.GetCheckpointForStartScore(100));
		Assert.Equal(2850, GameControllerScoreAttack.GetCheckpointForStartScore(2000));
	}

	[Fact]
	public void HighScoresLoadTrimmedAndKeepTheBestFiveBestFirstOlderFirstOnTies()
	{
		// A leading non-object entry followed by six scores. The loader logs a warning for the
		// junk, keeps five scores and drops the 5. The two 30s differ only in their dates, 03 and
		// 04.
		string saved = "\"junk\"";
		foreach (string e in new[] { "50 05", "30 04", "30 03", "20 02", "10 01", "5 01" })
		{
			saved += ",{\"score\":" + e.Split(' ')[0] + ",\"date\":\"01/" + e.Split(' ')[1] + "/2020 00:00:00\"}";
		}
		File.WriteAllText(Play.PrefsPath, "s\tHighScores\t[" + saved + "]\n");
		Play.Boot(true);
		Play.Tap("High Scores");
		Assert.Contains("  50 | 30 | 30 | 20 | 10\n", Play.Screen);
		Assert.Contains("LogWarning: highScoreHashtable is null", Play.Log);

		// 10 only ties the lowest kept score, so it is not a new high score. The saved table now
		// holds the trimmed five, best first, with the older 30 ahead of the newer one.
		Assert.False(HighScoreManager.Instance.TestNewHighScore(10));
		Assert.Equal(new[] { "50 01/05/2020 00:00:00", "30 01/03/2020 00:00:00", "30 01/04/2020 00:00:00", "20 01/02/2020 00:00:00", "10 01/01/2020 00:00:00" }, SavedHighScores());
		// 40 enters second and pushes the 10 out.
		Assert.True(HighScoreManager.Instance.TestNewHighScore(40));
		Assert.Equal("50 40 30 30 20", string.Join(" ", SavedHighScores().Select(e => e.Split(' ')[0])));
		// 0 is below every kept score.
		Assert.False(HighScoreManager.Instance.TestNewHighScore(0));
	}

	[Fact]
	public void BlastStartsByTheCallAndScoresEachBatchByTheFibonacciRule()
	{
		Play.Boot(false, 270);
		// Blast is started by calling OnStartGame directly; its first GUI line shows the coin
		// count.
		GameStateController.Instance.OnStartGame(GameMode.Blast);
		Play.Wait(1);
		Assert.DoesNotContain("[Score Attack]", Play.Screen);
		Assert.Equal("Coins: 0", Host.GuiDrawn[0]);
		Assert.True(Host.PressGuiButton("POWERUP_EXTRA_TOUCH"));
		Assert.True(Host.PressGuiButton("POWERUP_STARTING_MULTIPLIER"));
		Assert.True(Host.PressGuiButton("START"));
		// After the two powerup presses and START, the board holds 10 live blobs.
		Assert.Equal(10, LiveBlobs());

		// Expected score, batch by batch: the clear bonus at the multiplier before the batch, then the batch's
		// Fibonacci amount at the multiplier, which rises on the fifth, tenth, ... batch of a touch's chain.
		int multiplier = 2, expected = 0, clears = 0, earned;
		int taps = PlayToGameOver((size, cleared, level) =>
		{
			// The loop yields b = F(size + 2) with F(1) = F(2) = 1. For example, a batch of 1
			// scores 2, a batch of 2 scores 3 and a batch of 3 scores 5.
			int a = 1, b = 1;
			for (int i = 0; i < size; i++)
			{
				b += a;
				a = b - a;
			}
			clears += cleared ? 1 : 0;
			// The multiplier rises before a level-5, 10, ... batch is scored, and the raised value
			// carries over to later touches. For example, at multiplier 2 a cleared fifth batch of
			// 3 adds 100·2 + 3·5 = 215.
			expected += (cleared ? 100 * multiplier : 0) + (level % 5 == 0 ? ++multiplier : multiplier) * b;
		}, out earned);
		// With seed 270, one touch earned, one batch cleared the board and the multiplier ended at
		// 3.
		Assert.Equal(new[] { 1, 1, 3 }, new[] { earned, clears, multiplier });
		// This Blast run takes six base taps, one more than Score Attack's five, plus one per
		// earned touch.
		Assert.Equal(6 + earned, taps);
		// The score is grouped with commas, and nothing follows the separator, so no
		// new-high-score text appears.
		Assert.Contains("Game over\n  Score: " + expected.ToString("#,0", CultureInfo.InvariantCulture) + " | \n", Play.Screen);
		Assert.Contains("[Back]", Play.Screen);
		Assert.Empty(Host.GuiDrawn);

		Play.Tap("Retry", 1);
		// After Retry, the three slots show the two powerups chosen earlier and an empty, disabled
		// slot.
		Assert.Equal("POWERUP_EXTRA_TOUCH | POWERUP_STARTING_MULTIPLIER | null (disabled)", string.Join(" | ", Host.GuiDrawn.Skip(1).Take(3)));
		Assert.True(Host.PressGuiButton("BACK"));
		Play.Wait(2);
		Assert.Contains("[Score Attack]", Play.Screen);
		Assert.Empty(Host.GuiDrawn);

		// Escape on the game-over screen leaves like Back, taking the in-game menu with it.
		GameStateController.Instance.OnStartGame(GameMode.Blast);
		Play.Wait(1);
		Assert.True(Host.PressGuiButton("START"));
		PlayToGameOver(null, out earned);
		Play.Key(KeyCode.Escape, 2);
		Assert.Contains("[Score Attack]", Play.Screen);
		Assert.Empty(Host.All<InGameMenuManager>());
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void APowerupFillsAFreeSlotOnceAndAFilledSlotEmpties()
	{
		Play.Boot();
		GameStateController.Instance.OnStartGame(GameMode.Blast);
		Host.Step();
		// The empty slot is drawn disabled, so pressing it has no effect.
		Assert.False(Host.PressGuiButton("null"));
		Assert.True(Host.PressGuiButton("POWERUP_STARTING_MULTIPLIER"));
		Assert.True(Host.PressGuiButton("(TBD)"));
		Host.Step();
		// The first three entries drawn are the slots and the next five are the choices. An empty
		// slot is disabled, and so is a choice once it has been taken.
		Assert.Equal("POWERUP_STARTING_MULTIPLIER | (TBD) | null (disabled) | POWERUP_EXTRA_TOUCH | POWERUP_STARTING_MULTIPLIER (disabled) | (TBD) (disabled) | (TBD) | (TBD)",
			string.Join(" | ", Host.GuiDrawn.Skip(1).Take(8)));
		Assert.True(Host.PressGuiButton("POWERUP_EXTRA_TOUCH"));
		Host.Step();
		// With all three slots filled, every remaining choice is disabled.
		Assert.Equal("POWERUP_STARTING_MULTIPLIER | (TBD) | POWERUP_EXTRA_TOUCH | POWERUP_EXTRA_TOUCH (disabled) | POWERUP_STARTING_MULTIPLIER (disabled) | (TBD) (disabled) | (TBD) (disabled) | (TBD) (disabled)",
			string.Join(" | ", Host.GuiDrawn.Skip(1).Take(8)));
		Assert.True(Host.PressGuiButton("POWERUP_STARTING_MULTIPLIER"));
		Host.Step();
		// Pressing a filled slot empties it and re-enables its choice. Because a slot is free
		// again, the other untaken choices are enabled as well.
		Assert.Equal("null (disabled) | (TBD) | POWERUP_EXTRA_TOUCH | POWERUP_EXTRA_TOUCH (disabled) | POWERUP_STARTING_MULTIPLIER | (TBD) (disabled) | (TBD) | (TBD)",
			string.Join(" | ", Host.GuiDrawn.Skip(1).Take(8)));
		Assert.DoesNotContain("LogError", Play.Log);
	}
}
