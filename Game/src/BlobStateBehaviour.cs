/*
 * Base for the renderables Blob creates for each state. Blob assigns the back-reference and the
 * particle child, calls Tick each frame, and polls IsStateFinished. The base removes its sprite on
 * destroy and runs callbacks keyed by animation frame.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Blob/Blob State Behaviour")]
public abstract class BlobStateBehaviour : MonoBehaviour {
	
	GameObject childObject;
	
	
	public GameObject ChildObject {
		set {
			childObject = value;
			if (childObject != null) {
				// Setting the child parents it under this renderable; null leaves nothing to move.
				childObject.transform.parent = transform;
			}
		}
	}
	
	Blob parentBlob;
	public Blob Blob {
		get {
			return parentBlob;
		}
		set {
			parentBlob = value;
		}
	}
	
	protected Sprite sprite;
	
	void OnDestroy()
	{
		if (sprite != null) {
			sprite.RemoveSelf();
		}
	}
	
	public abstract bool IsStateFinished();
	public abstract void Tick();

	private Dictionary<int, VoidFunc> animationTriggers = new Dictionary<int, VoidFunc>();
	public void AddAnimationEvent(int triggerFrame, VoidFunc func) {
		// Dictionary.Add throws if the frame already has a callback.
		animationTriggers.Add(triggerFrame, func);
	}

	protected void TriggerAnimationEvents(float start, float end) {
		// Moving forward fires keys from start up to, but not including, end. For example, 2 to 5
		// fires 2, 3 and 4.
		if (start < end) {
			foreach (KeyValuePair<int, VoidFunc> pair in animationTriggers) {
				if (start <= pair.Key && end > pair.Key) {
					pair.Value();
				}
			}
		} else {
			// When the frame number drops, as in a loop, only keys at or above start fire. For
			// example, 60 to 2 fires keys of 60 and up but not 0 or 1.
			foreach (KeyValuePair<int, VoidFunc> pair in animationTriggers) {
				if (start <= pair.Key) {
					pair.Value();
				}
			}
		}
	}
}
