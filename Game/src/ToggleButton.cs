/*
 * Checkable button: it has the same callback and label wiring as Button, plus a selected flag
 * whose setter shows or hides the checkmark object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(HitColliderDelegateBehavior))]
[AddComponentMenu("UI/Button")]
public class ToggleButton : MonoBehaviour {
	
	public Text spriteText;
	
	[SerializeField]
	private GameObject checkmark;
	
	private bool _selected;
	
	public bool selected
	{
		get { return _selected; }
		set { _selected = value; checkmark.SetActive(_selected); }
	}
	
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
			// The caller's callback runs before the press sound; a press does not change selected
			// here, so callbacks must set it.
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
