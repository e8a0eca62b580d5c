// The scene components that no code names, and the platform calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ComponentTests
{
	/// <summary>
	/// The Instructions screen shows its text from the localisation table, and afterwards no
	/// LocalizeTextMeshes component is left.
	/// </summary>
	[Fact]
	public void InstructionPagesTakeTheirTextsFromTheTableThenDropTheLocalizer()
	{
		Play.Boot();
		Play.Tap("Instructions");
		Assert.Contains("How to play", Play.Screen);
		Assert.Contains("Tap the screen to set off an explosion. | Blobs caught", Play.Screen);
		Assert.Empty(Host.All<LocalizeTextMeshes>());
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void ExplosionEffectsEchoQuieterAndFemaleBlobsLeaveDriftingFlowers()
	{
		Play.Boot();
		Play.Tap("Challenge", 6);
		// The first female blob of the level spawned for this test.
		BlobFemale female = new List<BlobFemale>(Host.All<BlobFemale>())[0];
		// A fourth-level chain explosion at her makes her die at level 4.
		GameController.Instance.SpawnExplosionAt(female.transform.position, 0, 3, null);
		Host.Step();
		// The echo of that explosion is playing by the next step.
		AudioSource echo = new List<ExplosionSound>(Host.All<ExplosionSound>())[0].GetComponent<AudioSource>();
		Assert.True(echo.isPlaying);

		List<float> volumes = new List<float>();
		int echoGone = -1;
		List<Flower> flowers = new List<Flower>();
		// 240 steps, which is four seconds at the 30 steps per half second that the flower check
		// below assumes.
		for (int f = 0; f < 240; f++)
		{
			// `echo == null` turns true once the echo's object is destroyed, through Unity's
			// equality for destroyed objects; that step is recorded only once.
			if (echoGone < 0 && echo == null)
			{
				echoGone = f;
			}
			else if (echoGone < 0 && (volumes.Count == 0 || volumes[volumes.Count - 1] != echo.volume))
			{
				volumes.Add(echo.volume);
			}
			foreach (FlowerController c in Host.All<FlowerController>())
			{
				if (!flowers.Exists(x => ReferenceEquals(x.c, c)))
				{
					flowers.Add(new Flower { c = c, born = f, start = c.transform.position, died = -1 });
				}
			}
			foreach (Flower x in flowers)
			{
				if (f - x.born == 30)
				{
					// Drifts at its velocity: half a second gives half of it.
					Assert.Equal(0, (x.c.transform.position - x.start - x.c.velocity * 0.5f).magnitude, 3);
				}
				if (x.died < 0 && x.c == null)
				{
					x.died = f;
				}
			}
			Host.Step();
		}
		// The echo plays at 1, 0.7 and 0.4 squared and so on, then goes a clip length after the last play.
		Assert.Equal(new[] { 1f, 0.49f, 0.16f, 0.01f }, volumes.ConvertAll(v => (float)Math.Round(v, 2)));
		// The echo object goes 70 to 74 steps after it starts.
		Assert.InRange(echoGone, 70, 74);

		// Dying at level 4 leaves four flowers. Each moves at 0.75 to 1 unit per second, one in
		// each quarter of the circle, and each lasts about 120 steps.
		Assert.Equal(4, female.ExplosionLevel);
		Assert.Equal(4, flowers.Count);
		HashSet<int> wedges = new HashSet<int>();
		foreach (Flower x in flowers)
		{
			Vector3 v = x.c.velocity;
			Assert.InRange(v.magnitude, 0.75f, 1f);
			// Atan2 gives -π to π. Adding 2π and taking the remainder maps it to 0 to 2π, and
			// dividing by a quarter turn gives a wedge number from 0 to 3.
			wedges.Add((int)((Mathf.Atan2(v.y, v.x) + 2 * Mathf.PI) % (2 * Mathf.PI) / (Mathf.PI / 2)));
			Assert.InRange(x.died - x.born, 119, 121);
		}
		Assert.Equal(4, wedges.Count);
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void DropShadowedTextMeshSetsAllItsTextsFitsTheStartWidthAndFades()
	{
		Play.Boot();
		GameObject go = new GameObject("Title");
		go.AddComponent<MeshRenderer>();
		DropShadowedTextMesh title = go.AddComponent<DropShadowedTextMesh>();
		TextMesh top = go.GetComponent<TextMesh>();
		top.text = "Hello";
		TextMesh[] shadows = new TextMesh[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject shadow = new GameObject("Shadow" + i);
			shadow.transform.parent = go.transform;
			shadow.AddComponent<MeshRenderer>();
			shadows[i] = shadow.AddComponent<TextMesh>();
		}

		// Before Start the text is only kept; Start measures "Hello" and then shows it.
		title.Text = "Hi";
		Assert.Equal("Hello", top.text);
		Host.Step();
		Assert.Equal(new[] { "Hi", "Hi", "Hi" }, new[] { top.text, shadows[0].text, shadows[1].text });
		// "Hi" is narrower than "Hello", so nothing needs shrinking and the scale stays 1.
		Assert.Equal(1f, go.transform.localScale.x);

		title.Text = "Hello world";
		Assert.Equal(new[] { "Hello world", "Hello world", "Hello world" }, new[] { top.text, shadows[0].text, shadows[1].text });
		// Start fixed the width of "Hello": 5 characters × 0.1 = 0.5. "Hello world" would be 11 ×
		// 0.1 = 1.1 wide, so the object is scaled to about 0.45 to keep the bounds at 0.5.
		Assert.Equal(0.5f, go.GetComponent<Renderer>().bounds.size.x, 4);

		Renderer child = shadows[0].GetComponent<Renderer>();
		// Over a fade of 1, the top text is about a quarter in after 0.25 while the shadow child
		// is still at 0; both reach 1 after the full time.
		title.FadeIn(1);
		Play.Wait(0.25f);
		Assert.InRange(go.GetComponent<Renderer>().material.color.a, 0.2f, 0.3f);
		Assert.Equal(0, child.material.color.a);
		Play.Wait(0.8f);
		Assert.Equal(new[] { 1f, 1f }, new[] { go.GetComponent<Renderer>().material.color.a, child.material.color.a });

		// Fading out, the shadow drops to 0 first, and the top text is about halfway down after
		// 0.55 and at 0 by the end.
		title.FadeOut(1, 0);
		Play.Wait(0.55f);
		Assert.Equal(0, child.material.color.a);
		Assert.InRange(go.GetComponent<Renderer>().material.color.a, 0.4f, 0.5f);
		Play.Wait(0.5f);
		Assert.Equal(0, go.GetComponent<Renderer>().material.color.a);
		Assert.DoesNotContain("LogException", Play.Log);
	}

	[Fact]
	public void StretchToAspectRatioWidensOnceAndAnimatedUVsScrollsEvenWhileHidden()
	{
		Play.Boot();
		GameObject wide = new GameObject("Wide");
		// The object stays inactive while its scale and native ratio are set, so the component
		// first runs on activation.
		wide.SetActive(false);
		wide.transform.localScale = new Vector3(3, 1, 1);
		wide.AddComponent<StretchToAspectRatio>().nativeAspectRatio = 1;
		wide.SetActive(true);
		Play.Wait(0.1f);
		// 1024 x 768 is 4:3 against a native 1:1.
		Assert.Equal(4f, wide.transform.localScale.x, 4);

		GameObject water = new GameObject("Water");
		MeshRenderer r = water.AddComponent<MeshRenderer>();
		// Two materials with only the second animated; the first must keep a zero offset.
		r.materials = new Material[] { new Material((Shader)null), new Material((Shader)null) };
		AnimatedUVs uvs = water.AddComponent<AnimatedUVs>();
		uvs.materialIndex = 1;
		uvs.uvAnimationRate = new Vector2(0.6f, -1.2f);
		// 0.5 of time at a rate of (0.6, -1.2) moves the offset by (0.3, -0.6).
		Play.Wait(0.5f);
		Vector2 offset = r.materials[1].GetTextureOffset("_MainTex");
		Assert.Equal(0.3f, offset.x, 3);
		Assert.Equal(-0.6f, offset.y, 3);
		Assert.Equal(Vector2.zero, r.materials[0].GetTextureOffset("_MainTex"));

		// While the renderer is disabled the offset stays at 0.3, but the time still counts: one
		// step after re-enabling gives 0.6 × (0.5 + 0.5 + one step), about 0.61.
		r.enabled = false;
		Play.Wait(0.5f);
		Assert.Equal(0.3f, r.materials[1].GetTextureOffset("_MainTex").x, 3);
		r.enabled = true;
		Host.Step();
		Assert.Equal(0.61f, r.materials[1].GetTextureOffset("_MainTex").x, 3);
	}

	[Fact]
	public void DestroyComponentsRemoveTheirObjectsAndADelayedEventRunsOnlyIfItsObjectLives()
	{
		Play.Boot();
		GameObject once = new GameObject("Once");
		// DestroyOnStart removes its object within one step; `once == null` is Unity's test for a
		// destroyed object.
		once.AddComponent<DestroyOnStart>();
		Assert.True(once != null);
		Host.Step();
		Assert.True(once == null);

		int ran = 0, cancelled = 0;
		// Each event runs after 0.5 and then removes its object; the second object is destroyed
		// first, so its event never runs.
		DestroyAfterDelayedEvent delayed = DestroyAfterDelayedEvent.Create(0.5f, () => ran++);
		UnityEngine.Object.Destroy(DestroyAfterDelayedEvent.Create(0.5f, () => cancelled++).gameObject);
		Play.Wait(0.45f);
		Assert.Equal(0, ran);
		Assert.True(delayed != null);
		Play.Wait(0.1f);
		Assert.Equal(1, ran);
		Assert.True(delayed == null);
		Play.Wait(1);
		Assert.Equal(new[] { 1, 0 }, new[] { ran, cancelled });
	}

	[Fact]
	public void ExplosionSoundRaisesADelayShorterThanItsClip()
	{
		Play.Boot();
		GameObject go = new GameObject("Echo");
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = Host.Clip("Boom", 0.5f);
		// A 0.1 delay shorter than the 0.5 clip is logged. The volume is 1 during the first play
		// and 0.49, which is 0.7 squared, after the replay.
		go.AddComponent<ExplosionSound>().delay = 0.1f;
		Play.Wait(0.4f);
		Assert.Contains("delay 0.1 on Boom less than the length of the clip 0.5", Play.Log);
		Assert.Equal(1f, source.volume);
		Play.Wait(0.2f);
		Assert.Equal(0.49f, source.volume, 3);
	}

	[Fact]
	public void PlatformCallsReturnQuietlyAndNotificationsLog()
	{
		Play.Boot();
		// These platform calls must return without throwing.
		OpenFeint.Instance.SubmitHighScoreToLeaderboard(1200, Leaderboard.ScoreAttack);
		OpenFeint.Instance.OpenDashboard();
		OpenFeint.Instance.SetDashboardOrientation();

		// The scheduled time is logged after "Notifications: " and parsed here, allowing two
		// seconds either side of an hour from now.
		DateTime due = DateTime.Now.AddSeconds(3600);
		LocalNotificationBinding.scheduleLocalNotification(3600, "Come back", "Play", 1, "default", "Launch");
		LocalNotificationBinding.cancelAllLocalNotifications();
		string[] lines = Play.Log.Split('\n');
		string scheduled = Array.Find(lines, l => l.StartsWith("Notifications: "));
		Assert.InRange(DateTime.Parse(scheduled.Substring("Notifications: ".Length)), due.AddSeconds(-2), due.AddSeconds(2));
		Assert.Contains("Notifications Canceled", Play.Log);
	}

	[Fact]
	public void TryExternalCallSwallowsOnlyMissingNativeCode()
	{
		// Missing native code, shown by DllNotFoundException or EntryPointNotFoundException, is
		// swallowed. A working call runs with its arguments, and any other exception passes
		// through.
		Util.TryExternalCall(() => throw new DllNotFoundException());
		Util.TryExternalCall<int>(x => throw new EntryPointNotFoundException(), 1);
		int sum = 0;
		Util.TryExternalCall<int, int>((x, y) => sum = x + y, 2, 3);
		Assert.Equal(5, sum);
		Assert.Throws<InvalidOperationException>(() => Util.TryExternalCall<int, int>((x, y) => throw new InvalidOperationException(), 1, 2));
	}

	/// <summary>
	/// One flower's record: the step it appeared, the step it was destroyed (-1 until then) and
	/// where it started.
	/// </summary>
	class Flower
	{
		public FlowerController c;
		public int born, died;
		public Vector3 start;
	}
}
