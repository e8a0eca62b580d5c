/*
 * Drives the app between a menu phase and a play phase through a two-state machine. On the way in,
 * it creates either the menu controller or one of three mode-specific game controllers as a child
 * of this object, and destroys it on the way out. Menus call OnStartGame with a mode, and the
 * level chosen in the menu is read as the menu is torn down, then handed to the new game
 * controller. Games call OnGameFinished to restore the default background and return to Menu.
 * Update must keep ticking the state machine for any of this to advance.
 */
using UnityEngine;
using System.Collections;

public class GameStateController: MonoBehaviour {
    /// <summary>
    /// Set in Awake, so Instance is null until this component has awakened.
    /// </summary>
    static GameStateController instance;

    [SerializeField] GameObject gameControllerChallengePrefab;
    [SerializeField] GameObject gameControllerScoreAttackPrefab;
    [SerializeField] GameObject gameControllerBlastPrefab;
    [SerializeField] GameObject menuControllerPrefab;

    GameObject currentGameController;

    StateMachine<State,Event> stateMachine = new StateMachine<State, Event>();

    GameMode desiredGameMode;

    int startLevel;

    enum Event {
        StartMenus,
        StartPlaying,
        FinishedPlaying,
    };

    enum State {
        Menu,
        Playing,
    };
    
    public static GameStateController Instance {
        get {
            return instance;
        }
    }

    static void _CheckAskForReview(string title, string body, string reviewLater, string reviewNow, string reviewNever, string appId){}


    void Awake() {
        instance = this;

        stateMachine.SetupState(State.Menu, StartMenus, FinishedMenus, null);
        stateMachine.SetupState(State.Playing,  StartGame, FinishedGame, null);
        // StartMenus has a null source state, so it can be raised from anywhere; StartPlaying is
        // only accepted in Menu and FinishedPlaying only in Playing.
        stateMachine.SetupEvent(Event.StartMenus, null,             State.Menu);
        stateMachine.SetupEvent(Event.StartPlaying, State.Menu,     State.Playing);
        stateMachine.SetupEvent(Event.FinishedPlaying, State.Playing,  State.Menu);

        VolumeController.Instance.LoadPlayerPref();
	}
	
	void Start() {
        StartCoroutine(DoStart());
    }

    /// <summary>
    /// Waits two frames first. It then runs a one-time achievement sync from saved progress,
    /// guarded by the AchievementUpdateFromSave flag so later launches skip it, before entering the
    /// menus.
    /// </summary>
    IEnumerator DoStart() {
        yield return null;
        yield return null;

        if(PlayerPrefs.GetInt(Util.AchievementUpdateFromSave, 0) == 0) {
            AchievementManager.Instance.SetAchievementChallengeCleared(PlayerPrefs.GetInt(Util.EndlessSaveGameLevelKey, 0));
            AchievementManager.Instance.SetAchievementScoreAttackCheckpointReached(PlayerPrefs.GetInt(Util.ChallengeCheckpointSaveGameKey, 0));
            AchievementManager.Instance.SendAchievements();
            PlayerPrefs.SetInt(Util.AchievementUpdateFromSave, 1);
            PlayerPrefs.Save();
        }
        
        stateMachine.Event(Event.StartMenus);

        if(Application.platform == RuntimePlatform.IPhonePlayer) {
            _CheckAskForReview(Localization.String("REVIEW_REQUEST_TITLE"), string.Empty, Localization.String("REVIEW_REQUEST_REMIND"), Localization.String("REVIEW_REQUEST_RATE"), Localization.String("REVIEW_REQUEST_NEVERMIND"), "YOUR_APP_STORE_ID");
        }
    }
	
	void Update() {
        stateMachine.Update();
	}

    void StartMenus() {
        GameObject menuController = Instantiate(menuControllerPrefab) as GameObject;
        menuController.transform.parent = transform;
    }

    void FinishedMenus() {
        // Must run while the menu controller still exists: the startLevel copied here is what
        // StartGame passes to the new game controller.
        startLevel = MenuController.Instance.StartLevel;
        Destroy(MenuController.Instance.gameObject);
    }

    public void OnStartGame(GameMode mode) {
        // Stored before raising the event because StartGame reads desiredGameMode when Playing is
        // entered; the event only takes effect while in Menu.
        desiredGameMode = mode;
        stateMachine.Event(Event.StartPlaying);
    }

    void StartGame() {
        switch(desiredGameMode) {
        case GameMode.Challenge:
            currentGameController = StartGame(gameControllerChallengePrefab);
            break;
        case GameMode.ScoreAttack:
            currentGameController = StartGame(gameControllerScoreAttackPrefab);
            break;
        case GameMode.Blast:
            currentGameController = StartGame(gameControllerBlastPrefab);
            break;
        // An unknown mode only logs, leaving currentGameController as it was and no new game
        // controller running.
        default:
            Debug.LogError("Unknown game mode " + desiredGameMode, this);
            break;
        }
    }

    GameObject StartGame(GameObject gameControllerPrefab) {
        GameObject newGameController = Instantiate(gameControllerPrefab) as GameObject;
        newGameController.transform.parent = transform;

        // Assumes every game controller prefab carries a GameController component.
        GameController gameController = newGameController.GetComponent<GameController>();
        gameController.StartGame(startLevel);

        return newGameController;
    }

    void FinishedGame() {
        Util.DestroyGameObject(currentGameController);
    }

    public void OnGameFinished() {
        // The background is reset before the transition so the menus show the default background.
        LevelBackgroundObjectManager.Instance.DefaultLevelBackground();
        stateMachine.Event(Event.FinishedPlaying);
    }
}
