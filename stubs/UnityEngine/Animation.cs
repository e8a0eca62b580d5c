// Stand-in for Unity's legacy Animation: named clips with a length play for that time, nothing moves; written for this project; no engine code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8
	}

	public class AnimationState
	{
		public string name;
		public float length;
		public WrapMode wrapMode;
		public float speed = 1f;
		public float time;
		public float weight;
		public bool enabled;

		public float normalizedTime
		{
			get { return length > 0 ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public class Animation : Behaviour
	{
		public WrapMode wrapMode;
		public bool playAutomatically = true;
		[NonSerialized] List<AnimationState> states = new List<AnimationState>();

		// Host-side: a clip by name with its length in seconds.
		public void AddClip(string name, float length)
		{
			AnimationState s = this[name];
			if (s == null) states.Add(s = new AnimationState { name = name });
			s.length = length;
		}

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.name == name); }
		}

		public bool isPlaying
		{
			get { return states.Exists(s => s.enabled); }
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		// A clip already playing goes on; others stop.
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in states)
			{
				if (o != s) Stop(o);
			}
			if (!s.enabled) s.time = 0;
			s.enabled = true;
			s.weight = 1f;
			return true;
		}

		public bool Play()
		{
			// Plays the first clip added, where Unity plays the default clip set in the clip
			// property.
			return states.Count > 0 && Play(states[0].name);
		}

		/// <summary>
		/// Unlike Unity, where CrossFade blends into the clip over fadeLength (0.3 seconds by
		/// default) while the others fade out, both overloads here switch at once through Play, and
		/// fadeLength is ignored.
		/// </summary>
		public void CrossFade(string name)
		{
			Play(name);
		}

		public void CrossFade(string name, float fadeLength)
		{
			Play(name);
		}

		public void Stop()
		{
			foreach (AnimationState s in states) Stop(s);
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) Stop(s);
		}

		static void Stop(AnimationState s)
		{
			s.enabled = false;
			s.time = 0;
			s.weight = 0;
		}

		// Looping, ping-pong and clamp-forever clips keep playing; a once clip stops after length / speed.
		internal void Tick(float dt)
		{
			if (!m_enabled) return;
			foreach (AnimationState s in states)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				WrapMode m = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if ((m == WrapMode.Default || m == WrapMode.Once) && (s.speed >= 0 ? s.time >= s.length : s.time <= 0)) Stop(s);
			}
		}

		internal override void CopyFrom(Component src, Dictionary<object, object> map)
		{
			base.CopyFrom(src, map);
			foreach (AnimationState s in ((Animation)src).states)
			{
				states.Add(new AnimationState { name = s.name, length = s.length, wrapMode = s.wrapMode, speed = s.speed });
			}
		}
	}
}
