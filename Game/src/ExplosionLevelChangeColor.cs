/*
 * Recolors the attached particle animator by chain level, building a five-step color animation
 * when Level is set.
 */
using UnityEngine;

public class ExplosionLevelChangeColor : ExplosionLevelChange
{
	public float startHueDegrees = 270f;
	
	public float explosionDeltaHueDegrees = 10f;

	public float levelDeltaHueDegrees = 40f;

	public float saturation = 1f;

	public float luminance = 1f;

	public float entryAlpha = .2f;

	public float fullAlpha = 1f;

	protected override void OnLevelSet(int level)
	{
		ParticleAnimator emitter = GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
		
		Color[] colors = new Color[5];
		// With the defaults at level 2, 270 + 2 × 40 = 350; the five entries step 10 degrees apart
		// up to 390.
		float levelHue = startHueDegrees + level * levelDeltaHueDegrees;
		// The first and last entries use entryAlpha and the middle three use fullAlpha.
		colors[0] = Util.HSVAtoRGBA(levelHue, saturation, luminance, entryAlpha);
		colors[1] = Util.HSVAtoRGBA(levelHue + Mathf.Lerp(0, levelDeltaHueDegrees, .25f), saturation, luminance, fullAlpha);
		colors[2] = Util.HSVAtoRGBA(levelHue + Mathf.Lerp(0, levelDeltaHueDegrees, .5f), saturation, luminance, fullAlpha);
		colors[3] = Util.HSVAtoRGBA(levelHue + Mathf.Lerp(0, levelDeltaHueDegrees, .75f), saturation, luminance, fullAlpha);
		colors[4] = Util.HSVAtoRGBA(levelHue + levelDeltaHueDegrees, saturation, luminance, entryAlpha);
		emitter.colorAnimation = colors;
	}
}
