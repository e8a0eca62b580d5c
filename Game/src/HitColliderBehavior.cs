/*
 * Base for HitCollider actions: Awake registers the instance in the sibling collider's
 * parentObjects, so an overriding Awake must call base.Awake.
 */
using UnityEngine;

[RequireComponent(typeof(HitCollider))]
[AddComponentMenu("UI/Hit Collider Behavior")]
public abstract class HitColliderBehavior : MonoBehaviour {
	protected virtual void Awake()
	{
		HitCollider hc = (HitCollider) GetComponent(typeof(HitCollider));
        hc.parentObjects.Add(this);
	}
	
	public abstract void OnSelected();
}
