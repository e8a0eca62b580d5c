// The save reset, UIUtil's GUI helpers and the rules of WeightedTable and Util.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class HelperTests
{
	class Entry : WeightedTableEntry
	{
		public string name;
	}

	/// <summary>
	/// Calls the slider helper on every GUI pass; a value of -1 means no pass has run yet.
	/// </summary>
	class SliderGui : MonoBehaviour
	{
		public float value = -1;

		void OnGUI()
		{
			value = UIUtil.CenteredLayoutSliderWithTitleAndPrefs("Speed", "TestSpeed", 0, 1, 0.5f, 200);
		}
	}

	/// <summary>
	/// The arguments alternate between chance and name.
	/// </summary>
	static WeightedTable<Entry> Table(params object[] chanceAndName)
	{
		WeightedTable<Entry> table = new WeightedTable<Entry>();
		for (int i = 0; i < chanceAndName.Length; i += 2)
		{
			table.Add((int)chanceAndName[i], new Entry { name = (string)chanceAndName[i + 1] });
		}
		return table;
	}

	[Fact]
	public void ResetSaveGameDeletesAllSavesAndEmptiesTheHighScoreTable()
	{
		Play.Boot();
		// A new high score also stores the achievement update key checked below.
		HighScoreManager.Instance.TestNewHighScore(1234);
		Play.Tap("High Scores");
		Assert.Contains("1,234", Play.Screen);
		Play.Key(KeyCode.Escape);
		Assert.True(PlayerPrefs.HasKey(Util.AchievementUpdateFromSave));

		// The reset takes effect by the next step: both keys are gone and the prefs file is empty.
		Util.ResetSaveGame();
		Host.Step();
		Assert.False(PlayerPrefs.HasKey(Util.AchievementUpdateFromSave));
		Assert.False(PlayerPrefs.HasKey("HighScores"));
		Assert.Equal("", File.ReadAllText(Play.PrefsPath));
		Play.Tap("High Scores");
		Assert.Contains("No high scores yet", Play.Screen);
		Assert.DoesNotContain("1,234", Play.Screen);
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void GuiHelpersCenterOnTheVirtualScreenAndAnUnmovedSliderSavesNothing()
	{
		// Rects are centred on a 1024 × 768 virtual screen: (1024 − 200) / 2 = 412 and (768 − 100)
		// / 2 = 334. Padding of 100 and 50 leaves 824 × 668.
		Assert.Equal(new Rect(412, 334, 200, 100), UIUtil.CenteredRectFromSize(200, 100));
		Assert.Equal(new Rect(100, 50, 824, 668), UIUtil.CenteredRectFromPadding(100, 50));

		Play.Boot();
		SliderGui gui = new GameObject("Slider").AddComponent<SliderGui>();
		// One GUI pass with nothing stored returns the default 0.5, draws the title and "50", and
		// writes no key.
		Host.Step();
		Assert.Equal(0.5f, gui.value);
		Assert.Equal(new[] { "Speed", "50" }, Host.GuiDrawn);
		Assert.False(PlayerPrefs.HasKey("TestSpeed"));

		// A stored 0.25 is read back and drawn as 25, but an unmoved slider still writes nothing
		// to the file.
		PlayerPrefs.SetFloat("TestSpeed", 0.25f);
		Host.Step();
		Assert.Equal(0.25f, gui.value);
		Assert.Contains("25", Host.GuiDrawn);
		Assert.DoesNotContain("TestSpeed", File.ReadAllText(Play.PrefsPath));
	}

	[Fact]
	public void WeightedTableSelectsByRunningTotalAndRollsOnIntoTheExtraTable()
	{
		// The running totals are 3 and 8, so rolls 1 to 3 give a and 4 to 8 give b. A roll of 9 is
		// past the total, and an empty table has nothing to select.
		WeightedTable<Entry> table = Table(3, "a", 5, "b");
		Assert.Equal("aabb", table.Select(1).name + table.Select(3).name + table.Select(4).name + table.Select(8).name);
		Assert.Throws<ArgumentOutOfRangeException>(() => table.Select(9));
		Assert.Throws<ArgumentOutOfRangeException>(() => Table().Select(1));

		// 3 : 5 : 1 : 1 over a thousand seeded rolls.
		WeightedTable<Entry> extra = Table(1, "c", 1, "d");
		// Seed 7 fixes the rolls; weights of 3 : 5 : 1 : 1 expect about 300, 500, 100 and 100.
		UnityEngine.Random.InitState(7);
		Dictionary<string, int> counts = new Dictionary<string, int> { { "a", 0 }, { "b", 0 }, { "c", 0 }, { "d", 0 } };
		for (int i = 0; i < 1000; i++)
		{
			counts[table.SelectRandom(extra).name]++;
		}
		Assert.InRange(counts["a"], 250, 350);
		Assert.InRange(counts["b"], 450, 550);
		Assert.InRange(counts["c"], 70, 130);
		Assert.InRange(counts["d"], 70, 130);
		// An empty main table always rolls into the extra table.
		Assert.Equal("c", Table().SelectRandom(Table(1, "c")).name);

		// The extra chance is that share of the new total: 10 of 100, 8 of 16, 10 of 40.
		Assert.Equal(10, Table(90, "a").ComputeAdditionalChance(0.1f));
		// Solving x / (total + x) = share gives x = share × total / (1 − share): 0.1 × 90 / 0.9 =
		// 10, 0.5 × 8 / 0.5 = 8 and 0.25 × 30 / 0.75 = 10.
		Assert.Equal(8, table.ComputeAdditionalChance(0.5f));
		Assert.Equal(10, Table(30, "a").ComputeAdditionalChance(0.25f));
	}

	[Fact]
	public void HsvToRgbCoversTheSixSectorsWrapsHueAndClamps()
	{
		// Each hue 30° into a sector mixes in half of the neighbouring channel, and 390 matches
		// 30. Hue -40 with saturation 2 gives pure red. Zero saturation gives grey at the value,
		// and hue 180 at 0.5 and 0.5 has a floor of 0.5 × (1 − 0.5) = 0.25.
		Assert.Equal(new Color(1, 0.5f, 0, 1), Util.HSVAtoRGBA(30, 1, 1, 1));
		Assert.Equal(new Color(0.5f, 1, 0, 1), Util.HSVAtoRGBA(90, 1, 1, 1));
		Assert.Equal(new Color(0, 1, 0.5f, 1), Util.HSVAtoRGBA(150, 1, 1, 1));
		Assert.Equal(new Color(0, 0.5f, 1, 1), Util.HSVAtoRGBA(210, 1, 1, 1));
		Assert.Equal(new Color(0.5f, 0, 1, 1), Util.HSVAtoRGBA(270, 1, 1, 1));
		Assert.Equal(new Color(1, 0, 0.5f, 0.3f), Util.HSVAtoRGBA(330, 1, 1, 0.3f));
		Assert.Equal(Util.HSVAtoRGBA(30, 1, 1, 1), Util.HSVAtoRGBA(390, 1, 1, 1));
		Assert.Equal(new Color(1, 0, 0, 1), Util.HSVAtoRGBA(-40, 2, 1, 1));
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), Util.HSVAtoRGBA(200, 0, 0.5f, 1));
		Assert.Equal(new Color(0.25f, 0.5f, 0.5f, 1), Util.HSVAtoRGBA(180, 0.5f, 0.5f, 1));
	}

	[Fact]
	public void ContainsFindsEqualItemsAndShuffleKeepsTheItems()
	{
		// Items are matched by equality, null included.
		Assert.True(Util.Contains(new[] { "x", "y" }, "y"));
		Assert.False(Util.Contains(new[] { "x", "y" }, "z"));
		int?[] slots = { 2, null };
		Assert.True(Util.Contains(slots, null));
		Assert.True(Util.Contains(slots, 2));
		Assert.False(Util.Contains(slots, 3));

		// Seed 3 gives a changed order that sorts back to the same items, and a single item stays
		// as it is.
		UnityEngine.Random.InitState(3);
		List<int> items = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
		Util.Shuffle(items);
		Assert.NotEqual(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, items);
		items.Sort();
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, items);
		List<int> one = new List<int> { 4 };
		Util.Shuffle(one);
		Assert.Equal(new[] { 4 }, one);
	}
}
