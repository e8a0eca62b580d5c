/*
 * Plays frames from a grid sprite sheet by setting the texture scale and offset on the renderer's
 * material. The current mode picks the delegate that LateUpdate runs. Automatic advances a frame
 * counter by elapsed time. Manual waits for SetFrameParametric. AnimateToParametric runs a
 * coroutine that steps the 0–1 position toward a target. All paths end in SetFrameIndex, which
 * moves the UVs only when the frame changes.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class AnimatedSprite : MonoBehaviour
{
	public enum Mode
	{
		Automatic,
		Manual,
		AnimateToParametric,
	}
	
	public int uvAnimationTileX = 8;
	public int uvAnimationTileY = 8;
	public float framesPerSecond = 30f;
	public bool startLooping = true;
	/// <summary>
	/// A value above tileX * tileY is reset to 0 in Awake.
	/// </summary>
	public int numFrames = 0; // 0 means numFrames = tileX * tileY;
	public bool randomStartFrame = false;
	public float scale = 1f;
	
	private int frameIndex = 0;
	
	private bool looping = true;
	
	private Vector2 tileUVSize;
	
	/// <summary>
	/// Fractional frame count used in Automatic mode. Its integer part becomes the frame index.
	/// </summary>
	private float elapsedFrames = 0f; // increments continuously
	
	private float currentParametric;
	private float desiredParametric;
	
	private VoidFunc animationCallbackFunc;
	
	private VoidFunc currentUpdateFunc;
	
	private Mode currentMode;
	public Mode CurrentMode 
	{
		get { return currentMode; }
		set 
		{
			if (currentMode != value) {
				currentMode = value;
				OnCurrentModeChanged();
			}
		}
	}
	
	private void OnCurrentModeChanged()
	{
		switch (currentMode)
		{
		case Mode.Manual:
			currentUpdateFunc = null;
			break;
		case Mode.Automatic:
			currentUpdateFunc = LateUpdateAutomatic;
			break;
		case Mode.AnimateToParametric:	
			currentUpdateFunc = LateUpdateAnimateToParametric;
			break;
		default:
			break;
		}
	}
	
	public bool Looping {
		get { return looping; }
		set {
			if (value != looping) {
				// Restarts the animation only when the looping state actually changes.
				elapsedFrames = 0f;
			}
			looping = value;
		}
	}
	
	private bool paused = false;
	public bool Paused
	{
		get { return paused; }
		set { paused = value; }
	}
	
	private void Awake()
	{
		Looping = startLooping;
		if (numFrames > uvAnimationTileX * uvAnimationTileY) {
			numFrames = 0;
			Debug.LogWarning("numFrames is larger than it can be given tileX and tileY on " + name);
		}
		// One tile's UV size, e.g. 0.125 for an 8-wide grid.
		tileUVSize = new Vector2(1f / uvAnimationTileX, 1f / uvAnimationTileY);
		// Hidden until Start has set the UVs, so the whole sheet is never shown for a frame.
		GetComponent<Renderer>().enabled = false;
		
		// need to do this because currentMode is already the correct value (even though we haven't registered it incase one sets it first and then expects a mode change)
		OnCurrentModeChanged();
	}
	
	private void Start()
	{
		GetComponent<Renderer>().enabled = true;
		GetComponent<Renderer>().material.SetTextureScale("_MainTex", tileUVSize / scale);
		if (randomStartFrame) {
			PickRandomFrame();
		}
		OnFrameChanged();
	}
	
	public void ChangeMaterial(Material newMaterial)
	{
		GetComponent<Renderer>().material = newMaterial;
		GetComponent<Renderer>().material.SetTextureScale("_MainTex", tileUVSize / scale);
		OnFrameChanged();
	}
	
	// animation will be occurring while random selection occurs, which is extremely unnoticeable
	public void SetRandomFrame()
	{
		PickRandomFrame();
		OnFrameChanged();
	}
	
	private void PickRandomFrame()
	{
		// Only sets the counter, so it affects Automatic mode; the caller must still refresh the
		// UVs.
		elapsedFrames = Random.Range(0f, NumFrames-1f);
	}
	
	private int NumFrames
	{
		get
		{
			if (numFrames <= 0) {
				return uvAnimationTileX * uvAnimationTileY;
			} else {
				return numFrames;
			}
		}
	}
	
	public int FrameIndex
	{
		get
		{
			return frameIndex;
		}
	}
	
	public void SetFrameParametric(float parametric)
	{
		if (currentMode != Mode.Manual) {
			Debug.LogError("SetFrameParametric called while in mode " + currentMode, this);
			return;
		}
		SetFrameParametricInternal(parametric);
	}
	
	private void SetFrameParametricInternal(float parametric)
	{
		currentParametric = Mathf.Clamp01(parametric);
		// A parametric of 1 gives NumFrames, which SetFrameIndex clamps to the last frame. With 64
		// frames, 0.5 gives frame 32.
		int frameIndex = (int)(currentParametric * NumFrames);
		SetFrameIndex(frameIndex);
	}
	
	public void AnimateToParametric(float parametric)
	{
		AnimateToParametric(parametric, null);
	}
	
	public void AnimateToParametric(float parametric, VoidFunc callback)
	{
		if (currentMode != Mode.AnimateToParametric) {
			Debug.LogError("AnimateToParametric called while in mode " + currentMode, this);
			return;
		}
		desiredParametric = Mathf.Clamp01(parametric);
		animationCallbackFunc = callback;
		// Stops a running move so that only one coroutine drives the frame, and the new callback
		// replaces the old one.
		StopCoroutine("AnimateToParametricCoro");
		StartCoroutine("AnimateToParametricCoro");
	}
	
	private void SetFrameIndex(int frameIndex)
	{
		frameIndex = Mathf.Clamp(frameIndex, 0, NumFrames-1);
		if (this.frameIndex != frameIndex) {
			this.frameIndex = frameIndex;
			OnFrameChanged();
		}
	}
	
	private int CalcCurrentFrameIndex()
	{
		int frameIndex = (int)elapsedFrames;
		// Example with 64 frames and elapsedFrames 70.3: looping gives frame 6, non-looping stays
		// on frame 63.
		if (!looping && frameIndex >= NumFrames) {
			frameIndex = NumFrames - 1;
		}
		frameIndex %= NumFrames;
		return frameIndex;
	}

	public bool IsAtEnd()
	{
		// Always false while looping.
		return (!looping) && (FrameIndex == NumFrames - 1);
	}
	
	private void LateUpdate()
	{
		if (currentUpdateFunc != null)
		{
			currentUpdateFunc();
		}
	}
	
	private void LateUpdateAutomatic()
	{
		// Pausing stops only Automatic mode; manual and parametric changes still apply.
		if (Paused) {
			return;
		}
		elapsedFrames += Time.deltaTime * framesPerSecond;
		SetFrameIndex(CalcCurrentFrameIndex());
	}
	
	private System.Collections.IEnumerator AnimateToParametricCoro()
	{
		if (this == null) {
			yield break;
		}
		// A full 0-to-1 sweep takes NumFrames / fps seconds, e.g. 64/30 ≈ 2.13 s, so moving from
		// 0.25 to 0.75 takes about 1.07 s.
		float totalLerpTime = NumFrames / framesPerSecond;
		float lerpTime = Mathf.Abs((desiredParametric - currentParametric) * totalLerpTime);
		float startParametric = currentParametric;
		float currentTime = 0f; // the next frame's TIME will be this time
		// If the target equals the current position, lerpTime is 0 and the loop is skipped. Lerp
		// clamps t, so an overshoot on the last step lands on the target.
		while (currentTime < lerpTime)
		{
			currentTime += Time.deltaTime;
			currentParametric = Mathf.Lerp(startParametric, desiredParametric, currentTime / lerpTime);
			SetFrameParametricInternal(currentParametric);
			yield return null;
		}
		currentParametric = desiredParametric;
		SetFrameParametricInternal(currentParametric);
		// Runs only after the final frame has been set.
		if (animationCallbackFunc != null) {
			animationCallbackFunc();
		}
	}
	
	/// <summary>
	/// Movement in this mode is driven by AnimateToParametricCoro, not by this per-frame hook.
	/// </summary>
	private void LateUpdateAnimateToParametric()
	{
	}
	
	private void OnFrameChanged()
	{
		int u = frameIndex % uvAnimationTileX;
		int v = frameIndex / uvAnimationTileX;
		// Frame 0 is the top-left tile while V grows upward, so the row is flipped. In an 8x8
		// grid, frame 10 is column 2, row 1, flipped to row 6, giving offset (0.25, 0.75).
		v = (uvAnimationTileY - v - 1);
		Vector2 texOffset = new Vector2(u * tileUVSize.x, v * tileUVSize.y);
		// align to center
		texOffset += tileUVSize / (scale * 2) * (scale - 1);
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex", texOffset);
	}
}
