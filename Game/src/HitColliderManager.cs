/*
 * Routes pointer input to HitColliders: each Update drops destroyed colliders, clears every
 * pressed flag, then raycasts from the UI camera through the cursor. On release the first active
 * collider hit, in registration order, is selected; while held, that first hit is marked pressed.
 * It also reports whether a fresh press landed on empty space.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("UI/Hit Collider Manager")]
public class HitColliderManager : MonoBehaviour {

	private static HitColliderManager instance;
	
	private List<HitCollider> allHitColliders = new List<HitCollider>();

    public Camera uiCamera;

    private bool canStartScrolling;
	
	public static HitColliderManager Instance
	{
		get{ return instance; }		
	}
	
	public bool CanStartScrolling()
	{
		return canStartScrolling;
	}
	
	void Awake()
	{
		// The last manager to wake becomes the shared instance.
		instance = this;
	}
	
	bool IsNullHitCollider(HitCollider test)
	{
		return test == null;		
	}

	void Update ()
	{
        if(uiCamera == null)
        {   
            uiCamera = Camera.main;
        }

	    // While input is disabled the flags are not cleared, so pressed state from the previous
	    // frame stays.
	    if(Inputx.IsInputDisabled)
	    {
		    return;
	    }
	
		// Unity's == null is true for destroyed objects, so this drops colliders whose objects
		// were destroyed.
		allHitColliders.RemoveAll(IsNullHitCollider);
		
		foreach(HitCollider hc in allHitColliders)
		{
			hc.IsMouseDownOnThis = false;
		}
		
		bool hitColliderPressed = false;
		
		// hit collider test
		if (Input.GetMouseButtonUp(0))
		{
		    Ray ray = uiCamera.ScreenPointToRay(Inputx.cursorPosition);
            RaycastHit hit;
			
			foreach (HitCollider hc in AllActiveHitColliders())
			{
				if(hc.GetComponent<Collider>().Raycast(ray, out hit, 1000.0f))
				{
					hc.OnSelected();
					break;
				}
			}
		}
		else if(Input.GetMouseButton(0))
		{
		    Ray ray = uiCamera.ScreenPointToRay(Inputx.cursorPosition);
            RaycastHit hit;
			
			foreach(HitCollider hc in AllActiveHitColliders())
			{
				if(hc.GetComponent<Collider>().Raycast(ray, out hit, 1000.0f))
				{
					hitColliderPressed = true;
					hc.IsMouseDownOnThis = true;
					break;	
				}
				
			}
		}
		
		canStartScrolling = false;
		// if we didn't click anything and clicked in empty space, allow scrolling again
		if(Input.GetMouseButtonDown(0) && !hitColliderPressed)
		{
			canStartScrolling = true;
		}
	}
	
	public void AddHitCollider(HitCollider theObject)
	{
		allHitColliders.Add(theObject);
	}
	
	IEnumerable AllActiveHitColliders()
	{
		foreach(HitCollider hc in allHitColliders)
		{
			if(hc.gameObject.activeSelf)
			{
				yield return hc;
			}		
		}
	}
}
