/*
 * Replays its clip every delay seconds. After each play it lowers a linear volume and applies that
 * volume squared. Once the volume reaches zero it disables itself and destroys the object after
 * one more clip length.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ExplosionSound : MonoBehaviour
{
	float currentDelay;

	public float delay = 9.0f;

	float volume = 1.0f;

	public float volumeDelta = 0.3f;

	void Start()
	{
		if (delay < GetComponent<AudioSource>().clip.length)
		{
			Debug.Log("delay " + delay + " on " + GetComponent<AudioSource>().clip.name + " less than the length of the clip " + GetComponent<AudioSource>().clip.length, this);
			// don't make delay too small, or you can get bad audio clipping
			delay = GetComponent<AudioSource>().clip.length;
		}
	}

	void Update()
	{
		currentDelay -= Time.deltaTime;
		if (currentDelay <= 0.0f)
		{
			// With the defaults, the linear volumes are 1, 0.7, 0.4 and 0.1, so the clip plays at
			// 1, 0.49, 0.16 and 0.01.
			GetComponent<AudioSource>().volume = volume * volume;
			GetComponent<AudioSource>().Play();
			// currentDelay starts at 0, so the first play happens on the first Update. Adding
			// delay rather than resetting keeps the intervals even.
			currentDelay += delay;

			volume -= volumeDelta;
			if (volume <= 0.0f)
			{
				Destroy(gameObject, GetComponent<AudioSource>().clip.length);
				enabled = false;
			}
		}
	}
}
