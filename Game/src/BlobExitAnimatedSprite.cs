/*
 * Exit renderable that plays its sprite and slides itself downward, relative to the blob, by the
 * screen's diagonal length. Motion uses Coserp easing over the animation's TimeToComplete, and the
 * state reports finished once that time has passed.
 */
using UnityEngine;

[AddComponentMenu("Blob/Blob Exit Animated Sprite")]
public class BlobExitAnimatedSprite : BlobStateBehaviour {

	public string spriteName = "BlobLeave";
	
	Vector3 endLocalPosition;
	float time;
	bool finished = false;
	
	public bool playInReverse;
	public float framerateOverride;

	// Use this for initialization
	void Start () {
		float height = GameController.Instance.ScreenArea.height;
		float width = GameController.Instance.ScreenArea.width;
		float diagonalLength = Mathf.Sqrt(height*height + width*width);
		
		// The diagonal is at least the screen height, which sets how far down the slide goes.
		endLocalPosition = new Vector3(0, -diagonalLength, 0);
		
		SpriteManagerManager.Instance.ChangeSpriteTo(spriteName, gameObject, ref sprite);
		sprite.CurrentAnimation.loopCycles = 0;
		
		// A value of 0 keeps the animation's own framerate.
		if (framerateOverride != 0) {
			sprite.CurrentAnimation.framerate = framerateOverride;
		}
		
		if (playInReverse) {
			sprite.PlayAnimInReverse(sprite.CurrentAnimation);
		}
	}
	
	public override void Tick(){
		time += Time.deltaTime;
		
		float animationLength = sprite.CurrentAnimation.TimeToComplete;
		float normalizedTime = time/animationLength;
		// Clamping at t = 1 leaves the renderable exactly at endLocalPosition on the frame it
		// finishes.
		if (normalizedTime > 1) {
			finished = true;
			UpdatePositionForParametric(1);
		} else {
			UpdatePositionForParametric(normalizedTime);
		}
	}
	
	void UpdatePositionForParametric(float t){
		t = Mathfx.Coserp(0, 1, t);
		Vector3 position = Vector3.Lerp(Vector3.zero, endLocalPosition, t);
		transform.localPosition = position;
	}
	
	public override bool IsStateFinished ()
	{
		return finished;
	}
}
