// The game's string table and the sprite manager's slots.
using UnityEngine;
using Xunit;

public class LocalizationAndSpriteManagerTests
{
	[Fact]
	public void StringsFillTheirPlacesGroupDigitsAndShowAnUnknownKey()
	{
		Play.Boot();
		// The key's text has two places, filled in order by the formatted numbers. Number groups
		// thousands with commas, and negatives keep their sign.
		Assert.Equal("Popped 12,345 blobs\nTarget: 7", Localization.String("CHALLENGE_MODE_LEVEL_BREAKDOWN", Localization.Number(12345), Localization.Number(7)));
		Assert.Equal("-1,234,567 999", Localization.Number(-1234567) + " " + Localization.Number(999));
		// An unknown key comes back as the key itself, and a warning is logged.
		Assert.Equal("NO_SUCH_KEY", Localization.String("NO_SUCH_KEY"));
		Assert.Contains("LogWarning", Play.Log);
	}

	[Fact]
	public void SpriteSlotsAreReusedAfterRemovalAndAStrangerIsIgnored()
	{
		Play.Boot();
		SpriteManager manager = new GameObject("Sprites").AddComponent<SpriteManager>();
		GameObject client = new GameObject("Client");
		Sprite first = manager.AddSprite(client, 1, 1, Vector2.zero, Vector2.one);
		Sprite second = manager.AddSprite(client, 1, 1, Vector2.zero, Vector2.one);
		// Each sprite takes a block of four indices, so the second sprite starts at 4.
		Assert.Equal(4, second.meshIndex1);

		manager.RemoveSprite(first);
		// The block freed at 0 is handed out again before a new one is opened.
		Assert.Equal(0, manager.AddSprite(client, 1, 1, Vector2.zero, Vector2.one).meshIndex1);

		SpriteManager other = new GameObject("Other").AddComponent<SpriteManager>();
		// Removing a sprite through a manager that doesn't hold it changes nothing: block 4 stays
		// taken, so the next sprite gets 8, and no exception is logged.
		other.RemoveSprite(second);
		Assert.Equal(8, manager.AddSprite(client, 1, 1, Vector2.zero, Vector2.one).meshIndex1);
		Host.Run(0.1f);
		Assert.DoesNotContain("LogException", Play.Log);
	}
}
