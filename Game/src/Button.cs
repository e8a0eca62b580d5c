/*
 * Wires a spawned menu button: OnSelectedFunction stores the callback on the sibling
 * HitColliderDelegateBehavior, and Label shows localized text.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Button")]
[RequireComponent(typeof(HitColliderDelegateBehavior))]
public class Button : MonoBehaviour {
	
	public Text spriteText;
	
	HitColliderDelegateBehavior delegateBehavior;
	HitColliderDelegateBehavior DelegateBehavior
	{
		get
		{
			Util.GetComponentIfNull(this, ref delegateBehavior);
			return delegateBehavior;
		}
	}

	public VoidFunc OnSelectedFunction
	{
		set
		{
			// The caller's callback runs first, then the press sound; a null value leaves only the
			// sound.
			DelegateBehavior.OnSelectedFunction = value + DoOnSelected;
		}
	}
	
	void DoOnSelected() {
		UIUtil.Instance.PlayButtonPressClip();
	}
	
	public string Label
	{
		set
		{
			spriteText.text = Localization.String(value);
			name = "Button (" + value + ")";
		}
	}
}
