/*
 * High score screen: the back button and Escape or Menu return to the main menu after the exit
 * animation, and Start passes the screen to HighScoreManager.InitHighScoreScreen.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/High Score Screen")]
public class HighScoreScreen : MenuScreen {
	public Transform backButtonTransform;
	
	public Text headerSpriteText;
	public Text highScoreValueSpriteText;
	public Text highScoreDateSpriteText;
	
	// Use this for initialization
	protected override void Start () {
		
		SpawnButtonAtWithTextAndDelegate(backButtonTransform, "BACK_TO_MENU", delegate() {
			MenuController.Instance.CurrentState = MenuController.State.MainMenu;
		});
		
		AddHardwareCallback(delegate() {
			MenuController.Instance.CurrentState = MenuController.State.MainMenu;
		}, KeyCode.Escape, KeyCode.Menu);
		
		HighScoreManager.Instance.InitHighScoreScreen(this);
		
		headerSpriteText.text = Localization.String("HIGH_SCORES");
	}
}
