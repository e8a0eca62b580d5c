// Stand-in for Unity's AudioSource, AudioClip and AudioListener: values are kept, nothing is heard; written for this project; no engine code.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		[NonSerialized] bool playing;
		[NonSerialized] double playEnd;

		// Playing lasts the clip's length (forever when looping) or until Stop.
		public bool isPlaying
		{
			get { return playing && (loop || Engine.time < playEnd); }
		}

		public void Play()
		{
			if (clip == null) return;
			playing = true;
			playEnd = Engine.time + clip.length / Math.Max(Math.Abs(pitch), 0.01f);
		}

		public void Stop()
		{
			playing = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
