/*
 * Runs a short explosion effect as a two-state machine that is set up in Start and sent
 * StartExpanding at once. Entering Expanding spawns each particle prefab at z = 5, marks it to
 * autodestruct and hands Level to any ExplosionLevelChange on it. The ring then grows over 0.1 s
 * to collisionRadius. FadingOut lerps the ring's _TintColor alpha to zero over 0.25 s and then
 * destroys the object. Level must therefore be set before Start runs.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
	public GameObject[] explosionPrefabs;
	public GameObject visualRing;

	private float time;
	private int level;
	private bool didStart;

	private Color materialColor;

	private float expansionTime = 0.1f;
	private float collisionRadius = 1.15f;
	private float fadeTime = .25f;

	private StateMachine<State, Event> stateMachine = new StateMachine<State, Event>();

	public int Level
	{
		get
		{
			return level;
		}

		set
		{
			// Once Start has run, the prefabs may already have been given the old level, so this
			// only logs; the new value is still stored.
			if (didStart)
			{
				Debug.LogError("Explosion.Level called after explosions already spawned", this);
			}
			level = value;
		}
	}

	/// <summary>
	/// The collision radius is the ring's radius when expansion ends.
	/// </summary>
	public float MaxRadius {
		get
		{
			return collisionRadius;
		}
	}

	void Start()
	{
		didStart = true;

		stateMachine.SetupState(State.Expanding, EntryExpanding, ExitExpanding, UpdateExpanding);
		stateMachine.SetupState(State.FadingOut, EntryFadingOut, null, UpdateFadingOut);

		stateMachine.SetupEvent(Event.StartExpanding, null, State.Expanding, null);
		stateMachine.SetupEvent(Event.FinishedExpanding, State.Expanding, State.FadingOut, null);

		stateMachine.Event(Event.StartExpanding);
	}
	
	void Update()
	{
		stateMachine.Update();
	}

	enum Event
	{
		StartExpanding,
		FinishedExpanding
	}

	enum State
	{
		Expanding,
		FadingOut
	}

	void EntryExpanding()
    {
        time = 0;

        Vector3 pos = transform.position;
        pos.z = 5;

        foreach (var prefab in explosionPrefabs)
        {
            var explosion = Instantiate(prefab, pos, prefab.transform.rotation) as GameObject;
            var particles = explosion.GetComponent(typeof(ParticleAnimator)) as ParticleAnimator;
            particles.autodestruct = true;

            var levelChanger = explosion.GetComponent(typeof(ExplosionLevelChange)) as ExplosionLevelChange;

            if (levelChanger != null)
            {
                levelChanger.Level = Level;
            }
        }
	}
	
	void ExitExpanding()
	{
		// The frame where param first passes 1 skips the resize, so the ring is snapped to full
		// size here; otherwise it could stay at, say, the 0.97 size.
		UpdateRingForParametric(1.0f);
	}
	
	void UpdateExpanding()
	{
		time += Time.deltaTime;
		// For example, 0.05 s elapsed over the 0.1 s expansion gives 0.5.
		var param = time / expansionTime;

		if (param <= 1.0f)
		{
			UpdateRingForParametric(param);
		}
		else
		{
			stateMachine.Event(Event.FinishedExpanding);
		}
	}

	void UpdateRingForParametric(float t)
	{
		var clampedRadius = Mathfx.Sinerp(0.005f, collisionRadius, t);
		
		// The 2.3 factor maps collision radius to model scale, so the full 1.15 radius gives a
		// scale of 2.645.
		var modelRadius = clampedRadius * 2.3f;
		
		visualRing.transform.localScale = new Vector3(modelRadius, modelRadius, modelRadius);
	}
	
	void EntryFadingOut()
	{
		time = 0;
		
		// The starting tint is captured once, so each frame lerps from the original alpha rather
		// than from an already faded one.
		materialColor = visualRing.GetComponent<Renderer>().material.GetColor("_TintColor");
	}
	
	void UpdateFadingOut()
	{
		time += Time.deltaTime;
		var param = time / fadeTime;

		if (param <= 1.0f)
		{
			var fadedColor = materialColor;
			// For example, a starting alpha of 1 at param 0.4 gives 0.6.
			fadedColor.a = Mathf.Lerp(materialColor.a, 0.0f, param);

			visualRing.GetComponent<Renderer>().material.SetColor("_TintColor", fadedColor);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
