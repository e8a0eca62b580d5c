/*
 * Create makes a new GameObject carrying this component and schedules DelayExecute after
 * delayTime. DelayExecute runs the stored action if it is set, then destroys the object.
 */
using UnityEngine;
using System;

public class DestroyAfterDelayedEvent : MonoBehaviour {
	public Action DelayedEvent;
	
	public static DestroyAfterDelayedEvent Create(float delayTime, System.Action funcToCall)
	{
		GameObject obj = new GameObject();
		var destroyComp = obj.AddComponent<DestroyAfterDelayedEvent>();
		destroyComp.DelayedEvent = funcToCall;
		// Invoke looks the method up by this name string, so it has to match DelayExecute.
		destroyComp.Invoke("DelayExecute", delayTime);
		return destroyComp;
	}
	
	void DelayExecute()
	{
		if (DelayedEvent != null){
			DelayedEvent();
		}
		GameObject.Destroy(gameObject);
	}
} 
