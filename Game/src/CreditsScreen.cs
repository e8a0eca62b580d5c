/*
 * Credits menu: the back button and Escape or Menu both return to the main menu after the
 * inherited exit animation, and Start fills the two text fields.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Credits Screen")]
public class CreditsScreen : MenuScreen {
	
	public Transform backButtonTransform;
	
	public Text creditsSpriteText;
	public Text almetraURLSpriteText;
	
	
	// Use this for initialization
	protected override void Start () {
		
		SpawnButtonAtWithTextAndDelegate(backButtonTransform, "BACK_TO_MENU", delegate() {
			MenuController.Instance.CurrentState = MenuController.State.MainMenu;
		});
		
		AddHardwareCallback(delegate() {
			MenuController.Instance.CurrentState = MenuController.State.MainMenu;
		}, KeyCode.Menu, KeyCode.Escape);
        creditsSpriteText.text = Localization.String("CREDITS_TEXT");
		// This label is set verbatim, not through Localization.
		almetraURLSpriteText.text = "http://www.studio.example";
	}
}
