// Stand-in for the Mathfx helper script, written for this project from the game's calls.

/// <summary>
/// Interpolation and comparison helpers.
/// </summary>
public static class Mathfx
{
	/// <summary>start + (end - start) * value, not clamped.</summary>
	public static float Lerp(float start, float end, float value)
	{
		return start + (end - start) * value;
	}

	/// <summary>Eases out along a quarter sine; value is clamped to 0..1.</summary>
	public static float Sinerp(float start, float end, float value)
	{
		return Lerp(start, end, System.MathF.Sin(Clamp01(value) * System.MathF.PI * 0.5f));
	}

	/// <summary>Eases in along a quarter cosine; value is clamped to 0..1.</summary>
	public static float Coserp(float start, float end, float value)
	{
		return Lerp(start, end, 1f - System.MathF.Cos(Clamp01(value) * System.MathF.PI * 0.5f));
	}

	/// <summary>True if val is within range of about.</summary>
	public static bool Approx(float val, float about, float range)
	{
		return System.MathF.Abs(val - about) < range;
	}

	/// <summary>The remainder of index by count in 0..count-1, also for negative index.</summary>
	public static int ModIndex(int index, int count)
	{
		int r = index % count;
		return r < 0 ? r + count : r;
	}

	static float Clamp01(float value)
	{
		return value < 0f ? 0f : value > 1f ? 1f : value;
	}
}
