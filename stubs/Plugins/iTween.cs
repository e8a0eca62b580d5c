// Stand-in for the iTween plugin, written for this project from the game's calls; no plugin code.
using UnityEngine;

/// <summary>
/// Each call adds one of these to the target: it waits its delay, then eases the local position,
/// local scale, material colour or material alpha over its time on Time.deltaTime. A new tween of
/// the same kind on the same object replaces the old one.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EasingType { linear, easeOutQuad }
	public enum LoopType { none, loop, pingPong }
	public enum FunctionType { move, scale, color, fade }

	FunctionType type;
	bool relative;
	Vector3 fromVector, toVector;
	Color fromColor, toColor;
	float fromAlpha, toAlpha;
	float time, delay, elapsed;
	EasingType easing;
	LoopType loopType;
	System.Action onStart, onUpdate, onComplete;
	bool started, stopped, backwards;
	Renderer rend;

	// ------------------- Public calls --------------------

	/// <summary>Moves the local position to position.</summary>
	public static void moveTo(GameObject target, float time, float? delay, Vector3 position)
	{
		Add(target, FunctionType.move, time, delay, null, null, null, null, LoopType.none).toVector = position;
	}

	/// <summary>Moves the local position by amount, from where it is when the tween starts.</summary>
	public static void moveBy(GameObject target, float time, float? delay, Vector3 amount)
	{
		iTween tween = Add(target, FunctionType.move, time, delay, null, null, null, null, LoopType.none);
		tween.toVector = amount;
		tween.relative = true;
	}

	/// <summary>Scales the local scale to scale.</summary>
	public static void scaleTo(GameObject target, float time, float? delay, Vector3 scale, EasingType? easing = null)
	{
		Add(target, FunctionType.scale, time, delay, easing, null, null, null, LoopType.none).toVector = scale;
	}

	/// <summary>Tints the renderer's material colour to color.</summary>
	public static void colorTo(GameObject target, float time, float? delay, Color color, EasingType? easing,
		System.Action onStart, System.Action onUpdate, System.Action onComplete, LoopType loopType, bool includeChildren)
	{
		Add(target, FunctionType.color, time, delay, easing, onStart, onUpdate, onComplete, loopType).toColor = color;
		if (includeChildren)
		{
			foreach (Transform child in target.transform)
			{
				colorTo(child.gameObject, time, delay, color, easing, null, null, null, loopType, true);
			}
		}
	}

	/// <summary>Fades the renderer's material alpha to alpha.</summary>
	public static void fadeTo(GameObject target, float time, float? delay, float alpha, EasingType? easing = null,
		System.Action onStart = null, System.Action onUpdate = null, System.Action onComplete = null,
		LoopType loopType = LoopType.none, bool includeChildren = true)
	{
		Add(target, FunctionType.fade, time, delay, easing, onStart, onUpdate, onComplete, loopType).toAlpha = alpha;
		if (includeChildren)
		{
			foreach (Transform child in target.transform)
			{
				fadeTo(child.gameObject, time, delay, alpha, easing, null, null, null, loopType, true);
			}
		}
	}

	/// <summary>Sets the material alpha to alpha at once, then fades it back to the alpha it had.</summary>
	public static void fadeFrom(GameObject target, float time, float? delay, float alpha, EasingType? easing,
		System.Action onStart, System.Action onUpdate, System.Action onComplete, bool includeChildren)
	{
		Renderer r = target.GetComponent<Renderer>();
		float original = alpha;
		if (r != null)
		{
			Color c = r.material.color;
			original = c.a;
			c.a = alpha;
			r.material.color = c;
		}
		fadeTo(target, time, delay, original, easing, onStart, onUpdate, onComplete, LoopType.none, false);
		if (includeChildren)
		{
			foreach (Transform child in target.transform)
			{
				fadeFrom(child.gameObject, time, delay, alpha, easing, null, null, null, true);
			}
		}
	}

	/// <summary>Ends every tween on target where it stands.</summary>
	public static void stop(GameObject target)
	{
		Stop(target, null);
	}

	/// <summary>Ends the tweens of one kind on target where they stand.</summary>
	public static void stopType(GameObject target, FunctionType type)
	{
		Stop(target, type);
	}

	// ------------------- Private --------------------

	static void Stop(GameObject target, FunctionType? type)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (!tween.stopped && (type == null || tween.type == type))
			{
				tween.stopped = true;
				Destroy(tween);
			}
		}
	}

	static iTween Add(GameObject target, FunctionType type, float time, float? delay, EasingType? easing,
		System.Action onStart, System.Action onUpdate, System.Action onComplete, LoopType loopType)
	{
		Stop(target, type);
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.time = time;
		tween.delay = delay ?? 0f;
		tween.easing = easing ?? EasingType.linear;
		tween.onStart = onStart;
		tween.onUpdate = onUpdate;
		tween.onComplete = onComplete;
		tween.loopType = loopType;
		return tween;
	}

	void Update()
	{
		if (stopped)
		{
			return;
		}
		elapsed += Time.deltaTime;
		if (elapsed < delay)
		{
			return;
		}
		if (!started)
		{
			started = true;
			Begin();
			if (onStart != null) onStart();
		}
		float t = time > 0f ? (elapsed - delay) / time : 1f;
		if (t > 1f) t = 1f;
		Apply(Ease(backwards ? 1f - t : t));
		if (onUpdate != null) onUpdate();
		if (t < 1f)
		{
			return;
		}
		if (loopType == LoopType.none)
		{
			stopped = true;
			Destroy(this);
			if (onComplete != null) onComplete();
			return;
		}
		elapsed -= time;
		if (loopType == LoopType.pingPong) backwards = !backwards;
	}

	/// <summary>Takes the start values when the delay has run out.</summary>
	void Begin()
	{
		rend = GetComponent<Renderer>();
		switch (type)
		{
			case FunctionType.move:
				fromVector = transform.localPosition;
				if (relative) toVector = fromVector + toVector;
				break;
			case FunctionType.scale:
				fromVector = transform.localScale;
				break;
			case FunctionType.color:
				if (rend != null) fromColor = rend.material.color;
				break;
			case FunctionType.fade:
				if (rend != null) fromAlpha = rend.material.color.a;
				break;
		}
	}

	void Apply(float e)
	{
		switch (type)
		{
			case FunctionType.move:
				transform.localPosition = Vector3.Lerp(fromVector, toVector, e);
				break;
			case FunctionType.scale:
				transform.localScale = Vector3.Lerp(fromVector, toVector, e);
				break;
			case FunctionType.color:
				if (rend != null) rend.material.color = Color.Lerp(fromColor, toColor, e);
				break;
			case FunctionType.fade:
				if (rend != null)
				{
					Color c = rend.material.color;
					c.a = Mathf.Lerp(fromAlpha, toAlpha, e);
					rend.material.color = c;
				}
				break;
		}
	}

	float Ease(float t)
	{
		return easing == EasingType.easeOutQuad ? t * (2f - t) : t;
	}
}
