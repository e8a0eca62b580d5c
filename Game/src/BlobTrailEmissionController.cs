/*
 * Emits single trail particles from the blob's renderable position into the given emitter. The
 * interval between particles is drawn from the emitter's minimum and maximum emission. Nothing is
 * emitted once the blob is dead or before it has a renderable.
 */
using UnityEngine;

public class BlobTrailEmissionController : MonoBehaviour {
	
	float timeToNextEmit = 0;
	
	Blob cachedBlob;
	Blob blob { get 
		{
			Util.GetComponentIfNull(this, ref cachedBlob);
			return cachedBlob;
		}
	}
	
	public void TickTrailEmission(ParticleEmitter trailEmitter)
	{
		if (!blob.Alive || blob.renderableTransform == null) {return;}
		
		timeToNextEmit -= Time.deltaTime;
		if (timeToNextEmit > 0) {return;}
		
		Vector3 position = blob.renderableTransform.position;
		position.z = -10f;
		// Each particle is jittered by up to 0.1 in x and y and placed at z −10.
		position.x += Random.Range(-0.1f, 0.1f);
		position.y += Random.Range(-0.1f, 0.1f);
		
		Vector3 rndVelocity = trailEmitter.rndVelocity;
		Vector3 velocity = new Vector3(Random.Range(-rndVelocity.x, rndVelocity.x), Random.Range(-rndVelocity.y, rndVelocity.y), 0);
		
		float size = Random.Range(trailEmitter.minSize, trailEmitter.maxSize);
		float energy = Random.Range(trailEmitter.minEnergy, trailEmitter.maxEnergy);
		trailEmitter.Emit(position, velocity, size, energy, Color.white);
		
		float emissionLevel = Random.Range(trailEmitter.minEmission, trailEmitter.maxEmission);
		// The interval is one over a random emission rate, so a rate of 20 gives 0.05 seconds. At
		// most one particle is emitted per call.
		timeToNextEmit = 1/emissionLevel;
	}
}
