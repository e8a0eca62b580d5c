/*
 * Base for animated menu screens: Awake moves the hierarchy to the foreground layer and plays the
 * intro, then a looping idle. Buttons are instantiated under placeholder transforms. Leaving plays
 * the exit clip, runs a callback and destroys the screen, and only the first exit request counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public delegate void VoidFunc();

[System.Serializable]
public class ButtonData
{
	public string   textKey;
	public VoidFunc callback;

	public Transform transform;
}

public abstract class  MenuScreen : MonoBehaviour {

	private const int foregroundLayer = 9; // hack to get around layer problems..
	
	public GameObject buttonPrefab;
	
	/// <summary>
	/// One callback per key: AddHardwareCallback keeps the first and logs later duplicates.
	/// </summary>
	Dictionary<KeyCode, VoidFunc> hardwareCallbacks = new Dictionary<KeyCode, VoidFunc>();
	/// <summary>
	/// Each subclass spawns its buttons here, after Awake has already started the intro.
	/// </summary>
	protected abstract void Start();
	
	bool isExiting;
	
	protected static void SetCorrectLayerRecursively(GameObject go)
	{
		Util.SetLayerRecursively(go, foregroundLayer);
	}
	
	void Awake()
	{
		SetCorrectLayerRecursively(gameObject);
		Entry ();
	}
	
	protected void Update()
	{
		if(Inputx.IsInputDisabled)
		{
			return;
		}
		
		
		// At most one key is handled per frame, and its callback goes through Exit, so it waits
		// for the exit animation.
		foreach(KeyValuePair<KeyCode, VoidFunc> pair in hardwareCallbacks)
		{
			if(Input.GetKeyDown(pair.Key))
			{
				Exit(pair.Value);
				return;
			}
		}
	}

	protected void SpawnButton(ButtonData data)
	{
		SpawnButtonAtWithTextAndDelegate(data.transform, data.textKey, data.callback);
	}

	protected void SpawnButtonNonExiting(ButtonData data)
	{
		// The callback runs straight away on press, with no exit animation, and the screen is
		// kept.
		SpawnButtonWithTextAndNakedDelegate(data.transform, data.textKey, data.callback);
	}

	protected void SpawnButtonAtWithTextAndDelegate(Transform targetTransform,
												    string textLabelKey,
												    VoidFunc targetDelegate)
	{
		SpawnButtonWithTextAndNakedDelegate(targetTransform, 
		                                    textLabelKey,
		                                    MakeExitFunc(targetDelegate));
	}

	public void AddHardwareCallback(VoidFunc callbackDelegate, params KeyCode[] keyCodes)
	{
		foreach(KeyCode kc in keyCodes)
		{	
			if(hardwareCallbacks.ContainsKey(kc))
			{
				Debug.LogError("Screen " + name + " already has callback assigned to key " + kc);
			}
			else
			{
				hardwareCallbacks.Add(kc, callbackDelegate);
			}
		}
	}
	
	protected void SpawnButtonWithTextAndNakedDelegate(Transform targetTransform, 
													   string textLabelKey,
													   VoidFunc targetDelegate)
	{
		GameObject so = (GameObject)GameObject.Instantiate(buttonPrefab,
		                                                   targetTransform.position,
		                                                   targetTransform.rotation * buttonPrefab.transform.rotation);
		so.transform.SetParent(targetTransform);
		SetCorrectLayerRecursively(so);
		
		Button button = so.GetComponent(typeof(Button)) as Button;
		button.OnSelectedFunction = targetDelegate;
		button.Label = textLabelKey;
	}
	
	VoidFunc MakeExitFunc(VoidFunc exitCallback)
	{
		return delegate() {Exit(exitCallback); };
	}
	
	void Entry()
	{
		StartCoroutine(DoEntry());
	}
	
	IEnumerator DoEntry()
	{
		// Needs an Animation component with intro, idle and exit clips; idle loops at quarter
		// speed.
		GetComponent<Animation>()["idle"].wrapMode = WrapMode.Loop;
		GetComponent<Animation>()["idle"].speed = 0.25f;

        UIUtil.Instance.PlayEntryClip();

		GetComponent<Animation>().Play("intro");
		while (GetComponent<Animation>().IsPlaying("intro"))
		{
			yield return null;
		}
		
		// Skipping idle here keeps it from overriding an exit crossfade begun during the intro.
		if(!isExiting)
		{
			GetComponent<Animation>().CrossFade("idle");
		}
	}
	
	protected void Exit(VoidFunc exitCallback)
	{
		StartCoroutine(DoExit(exitCallback));
	}
	
	IEnumerator DoExit(VoidFunc exitCallback)
	{
		// A second press or key during the exit animation ends here and does nothing.
		if(isExiting)
		{	
			yield break;
		}
		
		isExiting = true;

        UIUtil.Instance.PlayExitClip();

		GetComponent<Animation>().CrossFade("exit");
		
		while (GetComponent<Animation>().IsPlaying("exit"))
		{
			yield return null;
		}
		
		// The callback runs before Destroy, so it may spawn the next screen while this one still
		// exists.
		exitCallback();
		
		Destroy(gameObject);
	}
}
