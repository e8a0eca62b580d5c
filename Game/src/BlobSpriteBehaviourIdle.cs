/*
 * Idle renderable that alternates between a 40-cell primary animation and a short random secondary
 * one. Each completion callback only sets a flag, and the switch happens on the next Tick rather
 * than inside the callback.
 */
using UnityEngine;

[AddComponentMenu("Blob/Blob Sprite Behaviour Idle")]
public class BlobSpriteBehaviourIdle : BlobStateBehaviour{

	public string spriteName;
	
	bool doChangeAnimToPrimary = false;
	bool doChangeAnimToSecondary = false;
	
	// Use this for initialization
	void Start () {
		SpriteManagerManager.Instance.ChangeSpriteTo(spriteName, gameObject, ref sprite);
		ChangeAnimToPrimary();
	}
	
	private static UVAnimation BuildDefaultPrimaryAnimation() {
		return UVAnimation.Factory( Vector2.zero, UVAnimation.CellSizeFromColsRows(8, 8), 8, 8, 40, 30.0f);
	}
	
	private static UVAnimation BuildRandomSecondaryAnimation(){
		// The y of the cell-size vector is multiplied by 5, 6 or 7, with chances of 60%, 20% and
		// 20% taken from the ranges of Random.value, while x is set to 0.
		Vector2 startPoint = UVAnimation.CellSizeFromColsRows(8, 8);
		startPoint.x = 0;
		float rand = Random.value;
		if (rand <= 0.6f){
			startPoint.y *= 5;
		}
		else if (rand <= 0.8f){
			startPoint.y *= 6;
		}
		else{
			startPoint.y*= 7;
		}
		
		// The secondary animation plays 8 cells starting at that point.
		return UVAnimation.Factory( startPoint, UVAnimation.CellSizeFromColsRows(8, 8), 8, 8, 8, 30.0f);
	}
	
	void ChangeAnimToPrimary () {
		sprite.PlayAnim(BuildDefaultPrimaryAnimation());
		sprite.SetAnimCompleteDelegate(delegate {
			doChangeAnimToSecondary = true;
		});
	}
	
	void ChangeAnimToSecondary(){
		sprite.PlayAnim(BuildRandomSecondaryAnimation());
		sprite.SetAnimCompleteDelegate(delegate {
			doChangeAnimToPrimary = true;
		});
	}
	
	public override void Tick(){
		if (doChangeAnimToPrimary) {
			doChangeAnimToPrimary = false;
			ChangeAnimToPrimary();
		}
		
		if (doChangeAnimToSecondary) {
			doChangeAnimToSecondary = false;
			ChangeAnimToSecondary();
		}
	}
	
	public override bool IsStateFinished (){
		// Blob's idle update never polls this, so a call logs a warning and returns false.
		Debug.LogWarning("IsStateFinished shouldn't be called on BlobSpriteBehaviourIdle", this);
		return false;
	}
}
