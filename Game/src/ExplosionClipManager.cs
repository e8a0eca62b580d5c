using UnityEngine;
using System.Collections;

// --------------------------------------------------------
// Class:ExplosionClipManager
// Handles random selection and playback of explosion audio clips from several different banks.  The bank is chosen by the chain level,
// and a clip requested within a short delay of the previous one is skipped.
// --------------------------------------------------------
public class ExplosionClipManager : MonoBehaviour
{
	const float clipDelayTime = .15f;

	private static ExplosionClipManager instance;
	public static ExplosionClipManager Instance
	{
		get
		{
			return instance;
		}
	}

	public AudioClip[] aBank;
	public AudioClip[] bBank;
	public AudioClip[] aWinBank;
	public AudioClip[] bWinBank;
	public AudioClip[] winBank;

	private bool useEndBank;
	private float timeOfLastExplosionClip;

	//Singleton get method and init
	void Awake()
	{
		instance = this;

		// Any clip in winBank makes finales use it alone, ignoring the level-based win banks.
		if (winBank.Length > 0)
		{
			useEndBank = true;
		}
	}

	AudioClip GetAudioClipForLevel(int level)
	{
		// select random clip from the appropriate level bank
		if ( ( level % 2 ) == 0)
		{
			return Util.RandomArrayElement(aBank);
		}
		else
		{
			return Util.RandomArrayElement(bBank);
		}
	}

	AudioClip GetWinAudioClipForLevel(int level)
	{
		// If either win bank is empty, finales fall back to the normal bank for the level.
		if ( (aWinBank.Length == 0) || (bWinBank.Length == 0) )
		{
			return GetAudioClipForLevel ( level );
		}

		// select random clip from the appropriate level bank
		if ( ( level % 2 ) == 0)
		{
			return Util.RandomArrayElement(aWinBank);
		}
		else
		{
			return Util.RandomArrayElement(bWinBank);
		}
	}

	// PlayClipForLevel
	// Callback to handle playing a new explosion clip for a new explosion level.
	// Starts a coroutine to play the sound on the next frame.
	public void PlayClipForLevel(int level, ExplosionClipType clipType)
	{
		// Clips requested less than 0.15 s after the last one are dropped, so a big chain plays no
		// stack of simultaneous sounds.
		if (Time.time < timeOfLastExplosionClip + clipDelayTime)
		{
			return;
		}

		AudioClip clip;
		switch (clipType)
		{
		case ExplosionClipType.Normal:
			clip = GetAudioClipForLevel(level);
			break;
		case ExplosionClipType.Finale:
			if (useEndBank)
			{
				clip = Util.RandomArrayElement(winBank);
			}
			else
			{
				clip = GetWinAudioClipForLevel(level);
			}
			break;
		default:
			clip = Util.RandomArrayElement(aBank);
			Debug.LogWarning("Unknown explosion clip type " + clipType, this);
			break;
		}
		// The delay window starts on request, not on playback, which happens one frame later.
		timeOfLastExplosionClip = Time.time;
		StartCoroutine(PlayExplosionSoundDelayed(clip));
	}

	// PlayExplosionSoundDelayed
	// Plays a clip after waiting one frame.
	IEnumerator PlayExplosionSoundDelayed(AudioClip clip)
	{
		yield return null;

		PlayExplosionSound(clip);
	}

	void PlayExplosionSound(AudioClip clip)
	{
		// create a game object for one shot playback of the clip to avoid issues with clip termination if the emitter deactivates.
		// the game object is destroyed after the clip finished playing to clean up the audio source.
		const float additionalDestroyTime = 0.5f;

		// A separate object per clip keeps the sound playing even if this manager is disabled, and
		// is destroyed half a second after the clip ends.
		var soundEmitter = new GameObject("One Shot Audio (" + clip.name + ")");
		soundEmitter.transform.position = Vector3.zero;
		var source = soundEmitter.AddComponent(typeof(AudioSource)) as AudioSource;

		source.clip = clip;
		source.loop = false;
		// Huge min and max distances keep the clip at full volume wherever the listener is.
		source.minDistance = 9999.9f;
		source.maxDistance = 999999.9f;
		source.Play();
		Destroy(soundEmitter, clip.length + additionalDestroyTime);
	}
}
