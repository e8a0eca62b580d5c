/*
 * Pressable 3D element: HitColliderManager sets IsMouseDownOnThis while the pointer holds on it
 * and calls OnSelected on release, which reaches every HitColliderBehavior in parentObjects.
 * LateUpdate turns changes of the pressed flag into scale and color tweens.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Collider))]
[AddComponentMenu("UI/Hit Collider")]
public class HitCollider : MonoBehaviour {
	public bool IsMouseDownOnThis
	{
		get { return isMouseDownOnThis; }
		set { isMouseDownOnThis = value; }
	}
	private bool isMouseDownOnThis = false;
	
	public bool IsMouseOverOnThis { get; set; }
	
	private bool wasMouseDownOnThis = false;
	
	public float       zoomedScaleMultiplier = 1.2f;
	public Color       touchColor            = Color.red;
	
	public  ArrayList  parentObjects = new ArrayList();

	private Vector3 initialScale ;
	private bool    initialScaleSet = false;
	 
	private Color   initialColor;
	
	private Vector3 zoomedScale;
	
	void Awake()
	{
		initialScale    = transform.localScale;
		initialScaleSet = true;
		// Zoomed scale is fixed here, so later changes to zoomedScaleMultiplier have no effect;
		// scale (1,1,1) with 1.2 gives (1.2,1.2,1.2).
		zoomedScale     = initialScale * zoomedScaleMultiplier;	
		initialColor    = GetComponent<Renderer>().material.color;
	}
	
	// Use this for initialization
	void Start () {
		// Needs HitColliderManager.Instance, which the manager sets in its Awake.
		HitColliderManager.Instance.AddHitCollider(this);
	}
	
	void LateUpdate()
	{
		// Tweens only on a change: it grows and tints over 0.15 s on press, and returns to the
		// Awake values over 0.25 s on release.
		if(IsMouseDownOnThis != wasMouseDownOnThis)
		{
			wasMouseDownOnThis = IsMouseDownOnThis;
			
			if(IsMouseDownOnThis)
			{		
				iTween.scaleTo(gameObject, 0.15f, null, zoomedScale, iTween.EasingType.easeOutQuad);
				iTween.colorTo(gameObject, 0.15f, null, touchColor, null, null, null, null, iTween.LoopType.none, false);
			}
			else
			{
				iTween.scaleTo(gameObject, 0.25f, null, initialScale, iTween.EasingType.easeOutQuad);
				iTween.colorTo(gameObject, 0.25f, null, initialColor, null, null, null, null, iTween.LoopType.none, false);
			}
		}
	}
	
	void OnDisable()
	{
		// stop any currently running tweens and reset scale
		iTween.stop(gameObject);
		
		if(initialScaleSet)
		{
			transform.localScale = initialScale;
		}
		else
		{
			Debug.LogWarning("OnDisable called on " + name + 
			                 " before initialScale was set...");
		}
	}
	
	public void OnSelected()
	{
		foreach(HitColliderBehavior parent in parentObjects)
		{
			parent.OnSelected();
		}
	}
}
