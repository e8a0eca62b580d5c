/*
 * Blob variant that scatters flower rewards while dying. It hooks an event onto the die sprite at
 * flowerSpawnFrame, and that event spawns ExplosionLevel flowers spread around the blob.
 */
using UnityEngine;

[AddComponentMenu("Blob/Blob Female")]
public class BlobFemale : Blob{
	//Flower reward
	public GameObject flowerReward;
	public int flowerSpawnFrame;
	
	public override void Explode (int explosionLevel)
	{
		base.Explode(explosionLevel);
	}
	
	protected override void BeginDying()
	{
		BlobSpriteBehaviourDie sprite = gameObject.GetComponentInChildren<BlobSpriteBehaviourDie>();
		// With no BlobSpriteBehaviourDie among the children, no flowers spawn.
		if (sprite) {
			sprite.AddAnimationEvent(flowerSpawnFrame, delegate {
				// The circle is split into ExplosionLevel equal slices, with one flower at a
				// random angle inside each. For example, level 3 gives slices of 120 degrees. Each
				// flower's speed is between 0.75 and 1.
				float radianSegment = Mathf.PI*2/ExplosionLevel;
				for (int i = 0; i < ExplosionLevel; ++i) {
					float angle = Random.Range(0, radianSegment) + radianSegment * i;
					float distance = Random.Range(0.75f, 1f);
					Vector3 velocity = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * distance;
					
					var flowerInstance = Instantiate(flowerReward, transform.position, transform.rotation) as GameObject;
					var flowerController = flowerInstance.GetComponent<FlowerController>();
					flowerController.velocity = velocity;
					flowerController.killTime = 2.0f;
				}
			});
		}
	}
}
