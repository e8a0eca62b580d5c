/*
 * Pages through instruction screens: each page is an instantiated TwoButtonMenuScreen prefab. Its
 * MORE button spawns the next page after the exit animation, while BACK_TO_MENU or Escape/Menu
 * return to the main menu and destroy this manager's object.
 */
using UnityEngine;

[AddComponentMenu("UI/Instructions Screen Manager")]
public class InstructionsScreenManager : MonoBehaviour {
	public TwoButtonMenuScreen[] instructionScreens;
	
	void SpawnInstructionScreenForPage(int page)
	{
		page = Mathfx.ModIndex(page, instructionScreens.Length);

		GameObject go = UIUtil.Instance.InstantiateMenu(instructionScreens[page].gameObject);
		var tbms = go.GetComponent(typeof(TwoButtonMenuScreen)) as TwoButtonMenuScreen;
		
		tbms.leftButton.textKey = "BACK_TO_MENU";
		tbms.leftButton.callback  = delegate()
		{
			MenuController.Instance.CurrentState = MenuController.State.MainMenu;
			Destroy(gameObject);
		};

		tbms.rightButton.textKey = "MORE";
		tbms.rightButton.callback  = delegate()
		{
			// page here is the already reduced index, so each MORE press advances from the page
			// shown.
			SpawnInstructionScreenForPage(page+1);
		};

		tbms.AddHardwareCallback( 
			delegate() {
				MenuController.Instance.CurrentState = MenuController.State.MainMenu;
				Destroy(gameObject);
			},
            KeyCode.Escape, KeyCode.Menu);
	}

	void Awake()
	{
		SpawnInstructionScreenForPage(0);
	}
}
