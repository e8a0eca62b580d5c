/*
 * Spawn renderable that first waits a random delay with its animation paused. It then slides from
 * above the screen down to the blob's position with Sinerp easing over the animation's length, and
 * reports finished once that time has passed.
 */
using UnityEngine;

[AddComponentMenu("Blob/Blob Spawn Animated Sprite")]
public class BlobSpawnAnimatedSprite : BlobStateBehaviour {
	
	public string spriteName = "BlobSpawn";
	
	Vector3 startLocalPosition;
	float delay;
	
	float time;
	bool finished = false;
	
	// Use this for initialization
	void Start () {
		// The start offset is height − (y + height/2) + 1. For example, height 10 and y 2 give 4,
		// placing it at y 6, one unit above a top edge at 5 if the screen spans −5 to 5.
		float height = GameController.Instance.ScreenArea.height;
		float transformY = transform.position.y;
		transformY += height/2;
		height -= transformY;
		height += 1;
		
		
		startLocalPosition = new Vector3(0, height, 0);
		
		// Placing the renderable at its start right away keeps it from showing at the blob before
		// the first Tick.
		UpdatePositionForParametric(0);
		
		float randomDelay = Random.Range(0.01f, 1f);
		// The square root of [0.01, 1] gives a delay from 0.1 to 1 second, skewed toward the high
		// end.
		randomDelay = Mathf.Sqrt(randomDelay);
		float maxDelay = 1f;
		delay = randomDelay * maxDelay;
		
		SpriteManagerManager.Instance.ChangeSpriteTo(spriteName, gameObject, ref sprite);
		sprite.CurrentAnimation.loopCycles = 0;
		sprite.PauseAnim();
	}
	
	public override void Tick(){
		if (delay > 0) {
			delay -= Time.deltaTime;
			if (delay <= 0) {
				sprite.UnpauseAnim();
			}
			// Time does not accumulate during the delay, so the slide starts from t = 0 when the
			// animation unpauses.
			return;
		}
		
		time += Time.deltaTime;
		
		float animationLength = sprite.CurrentAnimation.TimeToComplete;
		float normalizedTime = time/animationLength;
		if (normalizedTime > 1) {
			finished = true;
			UpdatePositionForParametric(1);
		} else {
			UpdatePositionForParametric(normalizedTime);
		}
	}
	
	void UpdatePositionForParametric(float t){
		t = Mathfx.Sinerp(0, 1, t);
		Vector3 position = Vector3.Lerp(startLocalPosition, Vector3.zero, t);
		transform.localPosition = position;
	}
	
	public override bool IsStateFinished ()
	{
		return finished;
	}
}
