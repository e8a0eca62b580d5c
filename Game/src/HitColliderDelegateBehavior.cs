/*
 * Forwards a HitCollider selection to one stored delegate; setting OnSelectedFunction replaces the
 * previous one.
 */
using UnityEngine;

[AddComponentMenu("UI/Hit Collider Delegate Behavior")]
public class HitColliderDelegateBehavior : HitColliderBehavior {
	private VoidFunc onSelectedFunction;
	
	public VoidFunc OnSelectedFunction
	{
		set{ onSelectedFunction = value; }
	}
	
	public override void OnSelected()
	{
		onSelectedFunction();	
	}
}
