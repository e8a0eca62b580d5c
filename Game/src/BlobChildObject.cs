/*
 * Particle effect attached to a blob that emits less as the number of blobs grows. On Detach it
 * stops emitting and unparents itself so existing particles can finish on their own.
 */
using UnityEngine;

public class BlobChildObject : MonoBehaviour {
	
	public bool particleEnabled = true;
	ParticleAnimator particleAnimator { get { return GetComponent(typeof(ParticleAnimator)) as ParticleAnimator; } }
	
	// Use this for initialization
	void Start () {
		particleAnimator.autodestruct = false;
		GetComponent<ParticleEmitter>().emit = particleEnabled;

		int blobCount = GameController.Instance.BlobCount();
		// The multiplier is 1 with no blobs, falls linearly to 0.2 at 65 or more blobs, and is 0.6
		// at about 32. The int casts truncate the scaled emission.
		float multiplier = Mathf.Lerp(0.2f, 1f, 1f - Mathf.Clamp01((float)blobCount/65f));
		GetComponent<ParticleEmitter>().minEmission = (int)(multiplier * GetComponent<ParticleEmitter>().minEmission);
		GetComponent<ParticleEmitter>().maxEmission = (int)(multiplier * GetComponent<ParticleEmitter>().maxEmission);
	}
	
	public void Detach()
	{
		GetComponent<ParticleEmitter>().emit = false;
		particleAnimator.autodestruct = true;
		
		gameObject.transform.parent = null;
		
		// With particles disabled nothing lingers, so the object is destroyed at once.
		if (!particleEnabled) Destroy(gameObject);
	}
}
