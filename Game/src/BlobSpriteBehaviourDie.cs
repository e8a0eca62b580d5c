/*
 * Dying renderable that chooses an explosion sprite by the blob's ExplosionLevel and plays a
 * 64-cell animation from an 8×8 grid. It reports finished from the completion callback, and its
 * Tick fires the frame-keyed animation events whenever the frame changes.
 */
using UnityEngine;

[AddComponentMenu("Blob/Blob Sprite Behaviour Die")]
public class BlobSpriteBehaviourDie : BlobStateBehaviour {

	public string[] explosionSpriteNames;
	
	int prevFrame;
	
	bool isFinished = false;
	
	// Use this for initialization
	void Start () {
		// Levels cycle through the names. Level 1 uses index 0, and with three names, level 4 uses
		// index 0 again. Blob must already be set, which SetCurrentRenderablePrefab does before
		// Start.
		int spriteIndex = (Blob.ExplosionLevel - 1) % explosionSpriteNames.Length;
		SpriteManagerManager.Instance.ChangeSpriteTo(explosionSpriteNames[spriteIndex], gameObject, ref sprite);
		
		sprite.PlayAnim(BuildAnimation());
		sprite.CurrentAnimation.loopCycles = 0;
		
		sprite.SetAnimCompleteDelegate(delegate {
			isFinished = true;
		});
	}
	
	private static UVAnimation BuildAnimation() {
		return UVAnimation.Factory( Vector2.zero, UVAnimation.CellSizeFromColsRows(8, 8), 8, 8, 64, 30.0f);
	}
	
	public override void Tick(){
		if (prevFrame != sprite.CurrentAnimation.CurrentFrame) 
		{
			// Passing the previous and current frames lets events on skipped frames still fire.
			TriggerAnimationEvents(prevFrame, sprite.CurrentAnimation.CurrentFrame);
			prevFrame = sprite.CurrentAnimation.CurrentFrame;
		}
	}
	
	public override bool IsStateFinished (){
		return isFinished;
	}
}
