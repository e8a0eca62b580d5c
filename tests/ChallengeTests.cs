// Challenge mode played through the example's scenes, and the rules it rests on (chain reactions, achievements,
// touch indicators, level background, sprite animations).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
	/// <summary>
	/// Plays level 1 to a win and level 2 to a loss and a retry. It then continues from a saved
	/// level and checks that the background pair stays at 0 through level 5 and moves to pair 1
	/// when level 6 begins.
	/// </summary>
	[Fact]
	public void PlaysLevelsToAWinAndALossAndMovesTheBackgroundOnEveryFifthLevel()
	{
		Play.Boot();
		Play.Tap("Challenge", 1);
		Assert.Contains("Level 1", Play.Screen);
		Assert.Contains("Pop 2 of 6 blobs", Play.Screen);
		Assert.Contains("0 / 2", Play.Screen);
		Play.Wait(6);
		// Captured once after the spawn wait, so the later checks read the same blob objects even
		// after they pop; level 1 spawns 6, as in the table test below.
		List<Blob> board = Host.All<Blob>().ToList();
		Assert.Equal(6, board.Count);
		TouchDisplayObject indicator = TouchDisplayManager.Instance.touchDisplayObjectChallenge;
		// By now the challenge indicator has switched to its looping material and settled at a
		// scale of 0.6.
		Assert.True(Grown(indicator));
		Assert.Equal(0.6f, indicator.transform.localScale.x, 3);

		// Tapping the blob with the widest reach sets off a chain well past the 2 required.
		Host.Tap(BestTap());
		// The tap's own explosion has level 0; blobs caught further down the chain show levels
		// above 1.
		Assert.Contains(Host.All<Explosion>(), e => e.Level == 0);
		Play.Wait(12);
		Assert.Contains(board, b => b.ExplosionLevel > 1);
		Assert.Contains("You win!", Play.Screen);
		Assert.Contains("[Next level]", Play.Screen);
		Assert.Contains("[Back]", Play.Screen);
		// The save holds the index of the level to play next, so winning index 0 stores 1.
		Assert.Equal(1, PlayerPrefs.GetInt("EndlessSaveGameLevel"));

		Play.Tap("Next level", 7);
		// Tapping the corner farthest from every blob catches none, so 0 of the 3 required are
		// popped and the log line records the loss.
		Host.Tap(FarthestCorner());
		Play.Wait(10);
		Assert.Contains("End of Challenge Level 2. Spawned 7: Required 3: Popped 0", Play.Log);
		Assert.Contains("You lose", Play.Screen);
		Assert.Contains("[Retry]", Play.Screen);
		Play.Tap("Retry", 1);
		// A retry replays the same level with the same target of 3 of 7.
		Assert.Contains("Pop 3 of 7 blobs", Play.Screen);
		Play.Wait(6);
		Host.Tap(FarthestCorner());
		Play.Wait(10);
		Play.Tap("Back", 3);
		Assert.Contains("[Score Attack]", Play.Screen);
		// Leaving for the menu shrinks the indicator to nothing.
		Assert.Equal(0f, indicator.transform.localScale.x);

		// A saved index of 4 is offered as Level 5, with a choice to start over or continue.
		PlayerPrefs.SetInt("EndlessSaveGameLevel", 4);
		Play.Tap("Challenge");
		Assert.Contains("Level 5", Play.Screen);
		Assert.Contains("[Start over]", Play.Screen);
		Assert.Contains("[Back]", Play.Screen);
		Play.Tap("Continue", 7);
		// Index 4 spawns 13 blobs, matching the third row of the table test.
		Assert.Equal(13, Host.All<Blob>().Count());
		Host.Tap(BestTap());
		Play.Wait(14);
		Assert.Contains("You win!", Play.Screen);
		Assert.Equal(5, PlayerPrefs.GetInt("EndlessSaveGameLevel"));
		// Winning level 5 still leaves pair 0 shown; going on to level 6 shows Background1Zero.
		Assert.Equal("Background0One", ShownBackground());
		Play.Tap("Next level");
		Assert.Contains("Level 6", Play.Screen);
		Assert.Equal("Background1Zero", ShownBackground());
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void LevelsSpawnMoreBlobsAndAskForAGrowingShare()
	{
		// Each row holds a level index, the blobs spawned and the blobs needed. Index 0 gives 6
		// and 2, index 1 gives 7 and 3, index 4 gives 13 and 6, and index 100 gives 200 and 150.
		// Each level's NextLevelData has the index one higher.
		int[,] expected = { { 0, 6, 2 }, { 1, 7, 3 }, { 4, 13, 6 }, { 100, 200, 150 } };
		for (int i = 0; i < expected.GetLength(0); i++)
		{
			ChallengeInitializationData data = new ChallengeInitializationData(expected[i, 0]);
			Assert.Equal(expected[i, 1], data.NumBlobsToSpawn);
			Assert.Equal(expected[i, 2], data.NumBlobsToWin);
			Assert.Equal(expected[i, 0] + 1, data.NextLevelData.Level);
		}
	}

	[Fact]
	public void AchievementTiersAreProportionalOnlyRiseAndLeaveTheQueueWhenSent()
	{
		// The constructor is not public, so Activator is told to accept non-public ones. The two
		// private fields are read by reflection to reach the send queue and the cache of completed
		// percentages.
		AchievementManager am = (AchievementManager)Activator.CreateInstance(typeof(AchievementManager), true);
		var queue = (Dictionary<AchievementManager.AchievementList, float>)Field(am, "achievementQueue");
		float[] cache = (float[])Field(am, "achievementCache");

		// A chain of 7 completes tier 1, which is cached at 100 and not queued. The higher tiers
		// are queued as if out of 10, 15 and 20: 7/10 is 70, 7/15 is about 46.67 and 7/20 is 35.
		am.SetAchievementReactionChain(7);
		Assert.Equal(100f, cache[(int)AchievementManager.AchievementList.ChainReactionCombo_1]);
		Assert.False(queue.ContainsKey(AchievementManager.AchievementList.ChainReactionCombo_1));
		Assert.Equal(70f, queue[AchievementManager.AchievementList.ChainReactionCombo_2], 3);
		Assert.Equal(700f / 15, queue[AchievementManager.AchievementList.ChainReactionCombo_3], 3);
		Assert.Equal(35f, queue[AchievementManager.AchievementList.ChainReactionCombo_4], 3);

		// A lower value of 50 leaves the queued 70 in place; the later chain of 8 raises it to 80.
		am.SetAchievement(AchievementManager.AchievementList.ChainReactionCombo_2, 50);
		Assert.Equal(70f, queue[AchievementManager.AchievementList.ChainReactionCombo_2], 3);
		am.SetAchievementReactionChain(8);
		Assert.Equal(80f, queue[AchievementManager.AchievementList.ChainReactionCombo_2], 3);

		// 12 exact pops completes precision tier 2, while tier 3 stays at 0 in the cache and is
		// not queued.
		am.SetAchievementChallengeExactPopped(12);
		Assert.Equal(100f, cache[(int)AchievementManager.AchievementList.ChallengePrecision_2]);
		Assert.Equal(0f, cache[(int)AchievementManager.AchievementList.ChallengePrecision_3]);
		Assert.False(queue.ContainsKey(AchievementManager.AchievementList.ChallengePrecision_3));

		// Sending clears every queued entry.
		am.SendAchievements();
		Assert.Empty(queue);
	}

	[Fact]
	public void ChainLevelsRiseStepByStepAndSingleHopsCountFromTheTouch()
	{
		Play.Boot();
		Play.Tap("Challenge", 0);
		// The blobs come back in an order that lines up with the rows of positions below.
		List<Blob> blobs = Play.StillBlobs();
		// A line of single hops, then two blobs in one step, and one out of reach.
		float[,] at = { { -2.5f, 0 }, { -1, 0 }, { 0.5f, 0 }, { 2, 0.5f }, { 2, -0.5f }, { -2.5f, 2 } };
		for (int i = 0; i < blobs.Count; i++)
		{
			blobs[i].transform.position = new Vector3(at[i, 0], at[i, 1], blobs[i].transform.position.z);
		}
		// The tap lands 1 unit left of the first blob and the line blobs are 1.5 apart. The pair
		// at (2, ±0.5) is about 1.58 from (0.5, 0), so all of these are inside the reach. The blob
		// at (-2.5, 2) is 2 from its nearest neighbour and stays out.
		Host.Tap(ScreenPoint(new Vector2(-3.5f, 0)));
		Play.Wait(7);

		// Levels climb by one per step, both blobs of the pair share level 4, and the unreached
		// blob keeps -1.
		Assert.Equal(new[] { 1, 2, 3, 4, 4, -1 }, blobs.Select(b => b.ExplosionLevel));
		// The count rises 1, 2, 3 while each step reaches a single blob; the step that reaches two
		// and the unreached blob both show 0.
		Assert.Equal(new[] { 1, 2, 3, 0, 0, 0 }, blobs.Select(b => b.singleChainCount));
		// 5 popped against 2 required.
		Assert.Contains("5 / 2", Play.Screen);
	}

	[Fact]
	public void BackgroundTexturePairFollowsNextJumpDefaultAndFullProgress()
	{
		Play.Boot();
		LevelBackgroundObjectManager manager = LevelBackgroundObjectManager.Instance;
		// At boot pair 0 shows its Zero texture, and the transition material already holds the
		// same pair's One texture as its second.
		Assert.Equal("Background0Zero", ShownBackground());
		Assert.Equal("Background0One", Transition().GetTexture("_Texture2").name);

		manager.Reset();
		// Full progress blends toward the One texture: partway after a quarter and complete after
		// three quarters.
		manager.LerpToPercentageComplete(1);
		Play.Wait(0.25f);
		float blend = LevelBackground.Instance.GetComponent<Renderer>().sharedMaterial.GetFloat("_Blend");
		Assert.InRange(blend, 0.1f, 0.9f);
		Play.Wait(0.5f);
		Assert.Equal("Background0One", ShownBackground());

		// NextLevelBackground alone changes nothing on screen; the following Reset brings in the
		// next pair at its Zero texture.
		manager.NextLevelBackground();
		Assert.Equal("Background0One", ShownBackground());
		manager.Reset();
		Play.Wait(1);
		Assert.Equal("Background1Zero", ShownBackground());
		Assert.Equal("Background1One", Transition().GetTexture("_Texture2").name);

		// Jumping by index also shows a pair's Zero texture and loads its One texture as the
		// second.
		manager.JumpToLevelBackground(6);
		Play.Wait(1);
		Assert.Equal("Background2Zero", ShownBackground());
		Assert.Equal("Background2One", Transition().GetTexture("_Texture2").name);

		// The default goes back to pair 0.
		manager.DefaultLevelBackground();
		Play.Wait(1);
		Assert.Equal("Background0Zero", ShownBackground());

		// A complemented index shows the other texture of its pair.
		manager.JumpToLevelBackground(~1);
		Play.Wait(1);
		Assert.Equal("Background1One", ShownBackground());
		Assert.Equal("Background1Zero", Transition().GetTexture("_Texture2").name);
	}

	[Fact]
	public void TouchDisplayGrowsOneIndicatorPerTouchLeftAndHidesOnLeave()
	{
		Play.Boot();
		TouchDisplayManager tdm = TouchDisplayManager.Instance;
		tdm.OnEnterGameScoreAttack();
		// Two touches left grow the first two of the five indicators; all five settle at a scale
		// of 0.6, whether grown or not.
		tdm.SetNumTouchesLeft(2);
		Play.Wait(3);
		Assert.Equal(new[] { true, true, false, false, false }, tdm.touchDisplayObjectsScoreAttack.Select(Grown));
		Assert.All(tdm.touchDisplayObjectsScoreAttack, o => Assert.Equal(0.6f, o.transform.localScale.x, 3));

		// More touches than indicators grows all five, and zero touches leaves none grown.
		tdm.SetNumTouchesLeft(9);
		Play.Wait(3);
		Assert.All(tdm.touchDisplayObjectsScoreAttack, o => Assert.True(Grown(o)));
		tdm.SetNumTouchesLeft(0);
		Play.Wait(3);
		Assert.All(tdm.touchDisplayObjectsScoreAttack, o => Assert.False(Grown(o)));

		// Leaving the game sets every indicator's scale to zero.
		tdm.OnLeaveGame();
		Play.Wait(1);
		Assert.All(tdm.touchDisplayObjectsScoreAttack, o => Assert.Equal(Vector3.zero, o.transform.localScale));
	}

	[Fact]
	public void UVAnimationLoopsPingPongsAndPlaysInReverse()
	{
		// Three cells of a 2 x 2 sheet, top row first.
		UVAnimation anim = UVAnimation.Factory(Vector2.zero, UVAnimation.CellSizeFromColsRows(2, 2), 2, 2, 3, 30);
		Vector2 uv = Vector2.zero;
		anim.Reset();
		anim.GetNextFrame(ref uv);
		Assert.Equal(new Vector2(0.5f, 0.5f), uv);
		anim.GetNextFrame(ref uv);
		Assert.Equal(new Vector2(0, 0), uv);

		// Each digit is CurrentFrame after a step and x marks an end. One pass plays 1 and 2, a
		// loop cycle adds a 0-1-2 pass, ping-pong walks back through 1 and 0, and reverse plays 1
		// then 0. With -1 the animation never ends, so the helper stops at ten frames.
		Assert.Equal("12x", Frames(anim, 0, false, false));
		Assert.Equal("12012x", Frames(anim, 1, false, false));
		Assert.Equal("1210x", Frames(anim, 0, true, false));
		Assert.Equal("12101210x", Frames(anim, 1, true, false));
		Assert.Equal("10x", Frames(anim, 0, false, true));
		Assert.Equal("1201201201", Frames(anim, -1, false, false));
	}

	[Fact]
	public void SpriteGotByNameAnimatesToItsEndAndCallsBack()
	{
		Play.Boot();
		GameObject client = new GameObject("Client");
		Sprite sprite = null;
		// An unknown sprite name throws KeyNotFoundException.
		Assert.Throws<KeyNotFoundException>(() => SpriteManagerManager.Instance.ChangeSpriteTo("NoSuchSprite", client, ref sprite));
		SpriteManagerManager.Instance.ChangeSpriteTo("BlobSpawn", client, ref sprite);
		int calls = 0;
		// The callback must not fire before the animation ends. It fires once between 0.5 and 1.5
		// of waiting, with the sprite resting on frame 31, and never again.
		sprite.SetAnimCompleteDelegate(() => calls++);
		Play.Wait(0.5f);
		Assert.Equal(0, calls);
		Play.Wait(1);
		Assert.Equal(1, calls);
		Assert.Equal(31, sprite.CurrentAnimation.CurrentFrame);
		Play.Wait(1);
		Assert.Equal(1, calls);
	}

	static string Frames(UVAnimation anim, int loopCycles, bool pingPong, bool reverse)
	{
		// The loop options are set before Reset and the reversal after it, so each call starts a
		// fresh run.
		anim.loopCycles = loopCycles;
		anim.loopPingPong = pingPong;
		anim.Reset();
		if (reverse)
		{
			anim.PlayInReverse();
		}
		string s = "";
		Vector2 uv = Vector2.zero;
		// The ten-character cap ends animations that loop forever.
		while (s.Length < 10)
		{
			if (!anim.GetNextFrame(ref uv))
			{
				return s + "x";
			}
			s += anim.CurrentFrame;
		}
		return s;
	}

	static object Field(object target, string name)
	{
		// GetField returns null for a name it does not find, so a wrong name fails here with a
		// NullReferenceException.
		return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	static Material Transition()
	{
		// The background's private transition material; its second texture is the one being
		// blended toward.
		return (Material)Field(LevelBackground.Instance, "activeTransitionMaterial");
	}

	static string ShownBackground()
	{
		// The background shown is the main texture of the shared material on its renderer.
		return LevelBackground.Instance.GetComponent<Renderer>().sharedMaterial.mainTexture.name;
	}

	// A grown indicator has switched to its looping material.
	static bool Grown(TouchDisplayObject o)
	{
		return o.GetComponent<Renderer>().sharedMaterial.name.StartsWith("TouchOne");
	}

	static List<Vector2> BlobPoints()
	{
		// Living blobs only, with z dropped.
		return Host.All<Blob>().Where(b => b.Alive).Select(b => (Vector2)b.transform.position).ToList();
	}

	static Vector2 ScreenPoint(Vector2 world)
	{
		// Turns a world point into the screen point that Host.Tap takes.
		return Camera.main.WorldToScreenPoint(world);
	}

	// The blob whose chain (explosions reach 1.65 units) would take in the most blobs if none moved.
	static Vector2 BestTap()
	{
		List<Vector2> ps = BlobPoints();
		return ScreenPoint(ps.OrderByDescending(p =>
		{
			// Grows the reached set until a pass adds nothing, so n ends as the number of blobs
			// the chain could reach. The 1.6 cut stays just under the 1.65 reach. Ties go to the
			// earliest blob, since OrderByDescending keeps the source order.
			HashSet<Vector2> reached = new HashSet<Vector2> { p };
			int n;
			do
			{
				n = reached.Count;
				reached.UnionWith(ps.Where(w => reached.Any(r => Vector2.Distance(r, w) < 1.6f)));
			}
			while (reached.Count > n);
			return n;
		}).First());
	}

	static Vector2 FarthestCorner()
	{
		List<Vector2> ps = BlobPoints();
		Vector2[] corners = { new Vector2(-4, -3), new Vector2(4, -3), new Vector2(-4, 3), new Vector2(4, 3) };
		// Picks the corner whose nearest blob is farthest away.
		return ScreenPoint(corners.OrderByDescending(c => ps.Min(b => Vector2.Distance(b, c))).First());
	}
}
