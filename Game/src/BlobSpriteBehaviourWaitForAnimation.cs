/*
 * Plays the named sprite and reports finished once its completion callback fires. Tick does
 * nothing.
 */
using UnityEngine;

[AddComponentMenu("Blob/Blob Sprite Behaviour Wait For Animation")]
public class BlobSpriteBehaviourWaitForAnimation : BlobStateBehaviour {

	public string spriteName;
	
	bool isFinished = false;

	// Use this for initialization
	void Start () {
		SpriteManagerManager.Instance.ChangeSpriteTo(spriteName, gameObject, ref sprite);
		sprite.CurrentAnimation.loopCycles = 0;
		
		sprite.SetAnimCompleteDelegate(delegate {
			isFinished = true;
		});
	}
	
	public override void Tick(){
	}
	
	public override bool IsStateFinished (){
		return isFinished;
	}
}
