/*
 * Owns the menus while no game is playing. GameStateController creates it from its prefab and
 * destroys it when play starts, reading StartLevel first. Setting CurrentState opens that state's
 * screen; each screen removes itself when it exits, so only one is shown at a time. It opens the
 * main menu when it starts.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
	public enum State
	{
		MainMenu,
		Volume,
		Instructions,
		Credits,
		HighScores,
	}

	static MenuController instance;

	[SerializeField] int startLevel = 0;

	[SerializeField] GameObject mainMenuPrefab;
	/// <summary>
	/// The object carrying InstructionsScreenManager, which spawns its own pages.
	/// </summary>
	[SerializeField] GameObject instructionsPrefab;
	[SerializeField] GameObject creditsPrefab;
	[SerializeField] GameObject highScoresPrefab;

	State currentState;
	GameObject mainMenu;

	public static MenuController Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// The level a new game starts from.
	/// </summary>
	public int StartLevel
	{
		get { return startLevel; }
	}

	public State CurrentState
	{
		get { return currentState; }
		set
		{
			currentState = value;
			switch (currentState)
			{
			case State.MainMenu:
				mainMenu = UIUtil.Instance.InstantiateMenu(mainMenuPrefab);
				break;
			case State.Volume:
				VolumeControlMenu volumeMenu = UIUtil.Instance.CreateVolumeControlMenu();
				volumeMenu.exitTextKey = "BACK_TO_MENU";
				volumeMenu.exitButtonCallback = delegate()
				{
					CurrentState = State.MainMenu;
				};
				break;
			case State.Instructions:
				UIUtil.Instance.InstantiateMenu(instructionsPrefab);
				break;
			case State.Credits:
				UIUtil.Instance.InstantiateMenu(creditsPrefab);
				break;
			case State.HighScores:
				UIUtil.Instance.InstantiateMenu(highScoresPrefab);
				break;
			}
		}
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		CurrentState = State.MainMenu;
	}

	// Play started by a direct GameStateController.OnStartGame call (Blast) leaves the main menu showing; it goes with the menus.
	void OnDestroy()
	{
		if (mainMenu != null)
		{
			Destroy(mainMenu);
		}
	}
}
