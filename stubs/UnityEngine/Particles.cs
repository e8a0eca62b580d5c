// Stand-in for Unity's legacy ParticleEmitter and ParticleAnimator as a particle count only, written for this project; no engine code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Each particle is only its remaining energy (seconds to live).
	public class ParticleEmitter : Component
	{
		public bool enabled = true;
		public bool emit = true;
		public bool oneShot;
		public bool useWorldSpace = true;
		public float minSize = 0.1f, maxSize = 0.1f;
		public float minEnergy = 3f, maxEnergy = 3f;
		public float minEmission = 50f, maxEmission = 50f;
		public Vector3 rndVelocity;
		[NonSerialized] readonly List<float> particles = new List<float>();
		[NonSerialized] float pending;
		[NonSerialized] bool emitted;

		public int particleCount
		{
			get { return particles.Count; }
		}

		public void Emit()
		{
			Emit((int)Math.Round((minEmission + maxEmission) * 0.5f));
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++) particles.Add((minEnergy + maxEnergy) * 0.5f);
			emitted = true;
		}

		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color)
		{
			particles.Add(energy);
			emitted = true;
		}

		public void ClearParticles()
		{
			particles.Clear();
		}

		// Ages particles, emits at the mean rate (a one-shot emitter once), and autodestructs when empty.
		internal void Tick(float dt)
		{
			if (!enabled) return;
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				particles[i] -= dt;
				if (particles[i] <= 0) particles.RemoveAt(i);
			}
			if (emit && oneShot)
			{
				if (!emitted) Emit();
			}
			else if (emit)
			{
				pending += dt * (minEmission + maxEmission) * 0.5f;
				int n = (int)pending;
				pending -= n;
				if (n > 0) Emit(n);
			}
			ParticleAnimator a = GetComponent<ParticleAnimator>();
			if (a != null && a.autodestruct && particles.Count == 0 && (emitted || !emit)) Destroy(gameObject);
		}
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct;
		public bool doesAnimateColor = true;
		public Color[] colorAnimation = new Color[] { Color.white, Color.white, Color.white, Color.white, Color.white };
		public float sizeGrow;
	}
}
