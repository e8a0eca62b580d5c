/*
 * Runs a touch-limited blast mode through two state machines. The outer one goes from Playing to
 * TransitionOut and then to an end-of-level breakdown. Inside Playing, a nested machine loops
 * through respawning blobs, waiting for a tap and waiting for chain reactions. Each tap spends a
 * touch, and destroying enough of the blobs spawned for that touch earns one back. Scores are
 * scaled by a multiplier kept in the score text. StartGame first shows an immediate-mode screen
 * where up to three powerups are slotted, and EntryPlaying reads those slots when play begins.
 */
using UnityEngine;
using System;

public class GameControllerBlast : GameController {
    private enum State {
        Playing,
        TransitionOut,
        EndOfLevelBreakdown,
    }

    private enum Event {
        StartPlaying,
        StartTransitionOut,
        StartEndOfLevelBreakdown,
    }

    private enum PlayingState {
        WaitingForTouch,
        WaitingForChainReactions,
        WaitingForRespawns,
    }

    private enum PlayingEvent {
        Start,
        PlayerTouched,
        ChainReactionsFinished,
        RespawnsFinished,
    }

    private enum Powerup {
        ExtraTouch,
        StartingMultiplier,
        TBD1,
        TBD2,
        TBD3,
    }

    private const int START_TOUCHES = 5;
    private const int MAX_POWERUPS = 3;

    /// <summary>
    /// There is no backing field: the score lives in the score text component, so the display and
    /// the value never differ.
    /// </summary>
    private int Score {
        get {
            return levelScoreText.PrimaryNumber;
        }

        set {
            levelScoreText.PrimaryNumber = value;
        }
    }

    /// <summary>
    /// Stored as the score text's secondary number. EntryPlaying calls InitBlastMode before any
    /// increment, so its base value is whatever InitBlastMode sets.
    /// </summary>
    private int Multiplier {
        get {
            return levelScoreText.SecondaryNumber;
        }

        set {
            levelScoreText.SecondaryNumber = value;
        }
    }

    private int NumBlobsPopped { get; set; }

    /// <summary>
    /// Assign through this property rather than the field so the touch display is updated along
    /// with the count.
    /// </summary>
    private int NumTouchesLeft {
        get {
            return numTouchesLeft;
        }

        set {
            this.numTouchesLeft = value;
            TouchDisplayManager.Instance.SetNumTouchesLeft(this.numTouchesLeft);
        }
    }

    /// <summary>
    /// Rounds 75% of the blobs spawned this touch with Mathf.Round, which sends halves to the even
    /// neighbour. For example, 14 spawned gives 10.5, which rounds to 10. The spawn count is at
    /// least 10 once set, so this stays positive after the first spawn.
    /// </summary>
    private int NumBlobsRequiredForExtraLife {
        get {
            float percentageForExtraLife = 0.75f;
            int requiredBlobs = (int) Mathf.Round(percentageForExtraLife * numBlobsSpawnedThisTouch);
            return requiredBlobs;
        }
    }

    private static string OfflineCoinCountPrefsKey = "OfflineCoinsAmount";

    /// <summary>
    /// Read from PlayerPrefs with a default of 0. Every assignment also calls Save, so the value
    /// persists immediately.
    /// </summary>
    private int NumCoins {
        get {
            return PlayerPrefs.GetInt(OfflineCoinCountPrefsKey, 0);
        }
        set {
            PlayerPrefs.SetInt(OfflineCoinCountPrefsKey, value);
            PlayerPrefs.Save();
        }
    }

    private StateMachine<State, Event> stateMachine = new StateMachine<State, Event>();
    private StateMachine<PlayingState, PlayingEvent> playingStateMachine;

    /// <summary>
    /// Fixed slots where null means empty. Filled slots can sit at any index because lookups only
    /// test membership.
    /// </summary>
    private Nullable<Powerup>[] activePowerups = new Nullable<Powerup>[MAX_POWERUPS];

    private int numConsecutiveTouchesGained = 0;
    private int numBlobsSpawnedThisTouch;
    /// <summary>
    /// Limits the extra touch to one per touch. It is set while that touch's chain reactions run
    /// and cleared when the next touch is made.
    /// </summary>
    private bool gotExtraLifeThisTouch = false;
    /// <summary>
    /// False for the first spawn of a round and true for every later respawn, which is passed on to
    /// SetupGame.
    /// </summary>
    private bool shouldLerpCameraOrtho;
    private int numTouchesLeft;
    /// <summary>
    /// While true, OnGUI draws the powerup and start screen.
    /// </summary>
    private bool isTempStartingScreen;

    /// <summary>
    /// Registers the outer states and transitions, configures the quit button of the in-game menu,
    /// and switches the touch display into this mode.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        stateMachine.SetupState(
            State.Playing,
            EntryFunction:EntryPlaying,
            ExitFunction:null,
            UpdateFunction:UpdatePlaying);
        stateMachine.SetupState(
            State.TransitionOut,
            EntryFunction:EntryTransitionOut,
            ExitFunction:null,
            UpdateFunction:UpdateTransitionOut);
        stateMachine.SetupState(
            State.EndOfLevelBreakdown,
            EntryFunction:EntryEndOfLevelBreakdown,
            ExitFunction:null,
            UpdateFunction:null);

        stateMachine.SetupEvent(Event.StartPlaying, fromState:null, toState:State.Playing, callbackFunction:null);
        // Playing can also be entered from the breakdown, which is the path Retry takes.
        stateMachine.SetupEvent(Event.StartPlaying, fromState:State.EndOfLevelBreakdown, toState:State.Playing, callbackFunction:null);
        stateMachine.SetupEvent(Event.StartTransitionOut, fromState:State.Playing, toState:State.TransitionOut, callbackFunction:null);
        stateMachine.SetupEvent(Event.StartEndOfLevelBreakdown, fromState:State.TransitionOut, toState:State.EndOfLevelBreakdown, callbackFunction:null);

        TouchDisplayManager.Instance.OnEnterGameScoreAttack();
        theInGameMenu.fullMenuHeaderText = "BLAST_MODE_HEADER";
        theInGameMenu.leftButtonData.textKey = "QUIT";
        // Setting midGameQuit makes UpdateTransitionOut leave the game directly instead of showing
        // the breakdown.
        theInGameMenu.leftButtonData.callback = () => {          
            midGameQuit = true;
            theInGameMenu.PopOutFullPauseMenu();
            levelScoreText.MoveOut();
            LevelBackgroundObjectManager.Instance.DefaultLevelBackground();
            stateMachine.Event(Event.StartTransitionOut);
        };
    }

    protected override void DoTick() {
        stateMachine.Update();
    }

    /// <summary>
    /// The first row lists the slots: empty slots are disabled, and clicking a filled slot clears
    /// it. The second row lists every powerup and disables it when it is already slotted or no
    /// empty slot remains. GUI.enabled is reset after each button so one disabled entry does not
    /// disable the rest.
    /// </summary>
    private void OnGUI() {
        if (isTempStartingScreen) {
            GUILayout.BeginArea(new Rect(100, 100, UnityEngine.Screen.width - 200, UnityEngine.Screen.height - 200));
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label("Coins: " + NumCoins);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            for (int i = 0; i < activePowerups.Length; i++) {
                Nullable<Powerup> powerup = activePowerups[i];
                if (powerup == null) {
                    GUI.enabled = false;
                }
                if (GUILayout.Button(GetLocCodeForPowerup(powerup))) {
                    activePowerups[i] = null;
                }
                GUI.enabled = true;
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            foreach (Powerup powerup in Enum.GetValues(typeof(Powerup))) {
                bool isPowerupAlreadyAdded = Util.Contains(activePowerups, powerup);
                bool isUsedAllSlots = !Util.Contains(activePowerups, null);
                if (isPowerupAlreadyAdded || isUsedAllSlots) {
                    GUI.enabled = false;
                }
                if (GUILayout.Button(GetLocCodeForPowerup(powerup))) {
                    // FindIndex returns -1 only when all slots are full. The button is disabled in
                    // that case, so the error branch is only a guard.
                    int emptyIndex = Array.FindIndex(activePowerups, x => x == null);
                    if (emptyIndex == -1) {
                        Debug.LogError("Can't add powerup, no slots available!");
                    } else {
                        activePowerups[emptyIndex] = powerup;
                    }
                }
                GUI.enabled = true;
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("START")) {
                isTempStartingScreen = false;
                StartPlaying();
            }
            // Leaves without entering Playing by destroying the menu and reporting the game
            // finished.
            if (GUILayout.Button("BACK")) {
                isTempStartingScreen = false;
                GameObject.Destroy(theInGameMenu.gameObject);
                GameStateController.Instance.OnGameFinished();
            }
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }
    }

    public override void StartGame(int unused) {
        isTempStartingScreen = true;
    }

    /// <summary>
    /// Maps a powerup to its localization key. An empty slot shows "null", and powerups without a
    /// case show "(TBD)".
    /// </summary>
    private string GetLocCodeForPowerup(Nullable<Powerup> powerup) {
        if (powerup == null) {
            return "null";
        }

        switch(powerup.Value) {
        case Powerup.ExtraTouch:
            return "POWERUP_EXTRA_TOUCH";
        case Powerup.StartingMultiplier:
            return "POWERUP_STARTING_MULTIPLIER";
        default:
            return "(TBD)";
        }
    }

    /// <summary>
    /// Returns 0 for an empty slot, 1500 for ExtraTouch, 1000 for StartingMultiplier and 100 for
    /// the others.
    /// </summary>
    private int GetCostForPowerup(Nullable<Powerup> powerup) {
        if (powerup == null) {
            return 0;
        }

        switch(powerup.Value) {
        case Powerup.ExtraTouch:
            return 1500;
        case Powerup.StartingMultiplier:
            return 1000;
        default:
            return 100;
        }
    }

    private bool IsPowerupActive(Powerup powerup) {
        return Util.Contains(activePowerups, powerup);
    }

    private void StartPlaying() {
        stateMachine.Event(Event.StartPlaying);
    }

    public override int BlobCount() {
        return numBlobsSpawnedThisTouch;
    }

    protected override bool ShouldSpawnSpecialExplosion() {
        return gotExtraLifeThisTouch;
    }

    /// <summary>
    /// Grows sublinearly with the blobs popped so far. For example, 0 popped gives 0 + 10 = 10
    /// blobs, and 100 popped gives (int)25.1 + 10 = 35.
    /// </summary>
    private static int GetDesiredBlobsForBlobsPopped(int blobsPopped) {
        return (int)Mathf.Pow(blobsPopped, 0.7f) + 10;
    }

    private void SetupGameForNumBlobsPopped(int blobsPopped) {
        int desiredBlobs = GetDesiredBlobsForBlobsPopped(blobsPopped);
        float bigBlobProbability = 0.35f;
        SetupGame(desiredBlobs, bigBlobProbability, shouldLerpCameraOrtho);
        // Recorded after SetupGame so the extra-touch threshold and BlobCount use the count that
        // was actually requested.
        numBlobsSpawnedThisTouch = desiredBlobs;
    }

    /// <summary>
    /// Gives 6 touches with ExtraTouch active and 5 without. It also resets the pop count and score
    /// text and applies StartingMultiplier on top of InitBlastMode's base value.
    /// </summary>
    private void EntryPlaying() {
        shouldLerpCameraOrtho = false;
        NumTouchesLeft = IsPowerupActive(Powerup.ExtraTouch) ? START_TOUCHES + 1 : START_TOUCHES;

        NumBlobsPopped = 0;
        levelScoreText.InitBlastMode();
        if (IsPowerupActive(Powerup.StartingMultiplier)) {
            Multiplier++;
        }

        // Rebuilt on every entry so a retry starts the nested machine from a clean state.
        SetupPlayingStateMachine();
        theInGameMenu.PopIn();
        // Start leads to WaitingForRespawns, so the first wave spawns before any tap is accepted.
        playingStateMachine.Event(PlayingEvent.Start);
    }

    private void UpdatePlaying() {
        playingStateMachine.Update();
    }

    private void SetupPlayingStateMachine() {
        playingStateMachine = new StateMachine<PlayingState, PlayingEvent>();
        playingStateMachine.SetupState(
            PlayingState.WaitingForTouch,
            EntryFunction:EntryPlayingWaitingForTouch,
            ExitFunction: ExitPlayingWaitingForTouch,
            UpdateFunction:UpdatePlayingWaitingForTouch);
        playingStateMachine.SetupState(
            PlayingState.WaitingForChainReactions,
            EntryFunction:null,
            ExitFunction:null,
            UpdateFunction:UpdatePlayingWaitingForChainReactions);
        playingStateMachine.SetupState(
            PlayingState.WaitingForRespawns,
            EntryFunction:EntryPlayingWaitingForRespawns,
            ExitFunction:null,
            UpdateFunction:UpdatePlayingWaitingForRespawns);

        // Start is allowed without a source state, so it works on a freshly built machine.
        playingStateMachine.SetupEvent(PlayingEvent.Start, fromState:null, toState:PlayingState.WaitingForRespawns, callbackFunction:null);
        playingStateMachine.SetupEvent(PlayingEvent.PlayerTouched, fromState:PlayingState.WaitingForTouch, toState:PlayingState.WaitingForChainReactions, callbackFunction:null);
        playingStateMachine.SetupEvent(PlayingEvent.ChainReactionsFinished, fromState:PlayingState.WaitingForChainReactions, toState:PlayingState.WaitingForRespawns, callbackFunction:null);
        playingStateMachine.SetupEvent(PlayingEvent.RespawnsFinished, fromState:PlayingState.WaitingForRespawns, toState:PlayingState.WaitingForTouch, callbackFunction:null);
    }

    private void EntryPlayingWaitingForRespawns() {
        // Uses the running total of blobs popped this round, so each wave is larger than the one
        // before.
        SetupGameForNumBlobsPopped(NumBlobsPopped);
        shouldLerpCameraOrtho = true;
    }

    private void UpdatePlayingWaitingForRespawns() {
        if (AreBlobsFinishedSpawning()) {
            playingStateMachine.Event(PlayingEvent.RespawnsFinished);
        }
    }

    private void EntryPlayingWaitingForTouch() {
        // Resets the background at the start of each touch, before DoOnBlobKilled drives it toward
        // the extra-touch progress.
        LevelBackgroundObjectManager.Instance.Reset();
    }

    private void UpdatePlayingWaitingForTouch() {
        // Ignores taps made on the corner menu button or while the full menu is open.
        if (Input.GetMouseButtonDown(0) && !theInGameMenu.IsMouseDownCornerButton() && !theInGameMenu.IsFullMenuOut) {
            Vector3 worldMouseLocation = GetWorldMousePosition();
            SpawnTouchExplosionAt(worldMouseLocation);
            playingStateMachine.Event(PlayingEvent.PlayerTouched);
        }
    }

    /// <summary>
    /// Runs on the PlayerTouched transition, so the touch is spent before its chain reactions
    /// start. The menu is popped out at zero, but DoOnBlobKilled can pop it back in if that touch
    /// then earns a touch.
    /// </summary>
    private void ExitPlayingWaitingForTouch() {
        NumTouchesLeft--;
        if (NumTouchesLeft == 0) {
            theInGameMenu.PopOut();
        }
        // Here the flag still holds the result of the touch being ended. If that touch earned
        // nothing, the consecutive streak resets before the flag is cleared for the new touch.
        if (!gotExtraLifeThisTouch) {
            numConsecutiveTouchesGained = 0;
        }
        gotExtraLifeThisTouch = false;
    }

    private void AddScore(int morePoints) {
        Score += Multiplier * morePoints;
    }

    /// <summary>
    /// Rounding phi^n / sqrt(5) gives the nth Fibonacci number, with n = destroyed + 2. For
    /// example, 1 blob scores 2, 3 blobs score 5 and 10 blobs score 144.
    /// </summary>
    private int GetScoreForNumBlobsDestroyed(int numBlobsDestroyed) {
        float sqrtFive = Mathf.Sqrt(5);
        int modifiedNumBlobsDestroyed = numBlobsDestroyed + 2;
        float goldenRatioToTheModifiedNumBlobsDestroyed = Mathf.Pow(1.618034f, modifiedNumBlobsDestroyed);      
        int finalScore = Mathf.RoundToInt(goldenRatioToTheModifiedNumBlobsDestroyed / sqrtFive);
        return finalScore;
    }

    /// <summary>
    /// A null batch is ignored.
    /// </summary>
    protected override void HandleExplosionData(ExplodingBlobData explodingBlobs) {
        if (explodingBlobs == null) {
            return;
        }

        // Score
        int numBlobsDestroyed = explodingBlobs.blobsToExplode.Count;

        // Multiplier
        bool didGainMultiplier = explodingBlobs.explosionLevel % 5 == 0;
        // Explosion levels 0, 5, 10 and so on pass this test. The multiplier rises before
        // AddScore, so the batch that triggers it is scored at the new value.
        if (didGainMultiplier) {
            Multiplier++;
            EnqueueMessagePreLocalized(Localization.String("MULTIPLIER_INCREASED"), Localization.String("NEW_MULTIPLIER_VALUE"));
        }

        int scoreForThisSetOfBlobs = GetScoreForNumBlobsDestroyed(numBlobsDestroyed);
        AddScore(scoreForThisSetOfBlobs);
    }

    /// <summary>
    /// Called once for each blob killed. It counts the pop, checks for a cleared screen and updates
    /// progress toward an extra touch.
    /// </summary>
    protected override void DoOnBlobKilled() {
        NumBlobsPopped++;

        // Clearing Screen Bonus
        int numBlobsAlive = CalcNumBlobsAlive();
        if (numBlobsAlive == 0) {
            int clearBonus = 100;
            // Added straight to Score, already scaled. For example, a multiplier of 3 gives 300.
            int finalClearBonus = clearBonus * Multiplier;
            EnqueueMessagePreLocalized(Localization.String("ALL_SPLODES_DESTROYED_HEADER"), Localization.String("POINTS_ADDED", Localization.Number(finalClearBonus)));
            Score += finalClearBonus;
        }

        // Extra lives
        int numBlobsDestroyed = numBlobsSpawnedThisTouch - numBlobsAlive;
        // This is progress toward the threshold. For example, with 14 spawned the threshold is 10,
        // so 5 destroyed lerps the background to 0.5.
        LevelBackgroundObjectManager.Instance.LerpToPercentageComplete((float) numBlobsDestroyed / NumBlobsRequiredForExtraLife);
        bool shouldGetExtraLife = !gotExtraLifeThisTouch && numBlobsDestroyed >= NumBlobsRequiredForExtraLife;
        if (shouldGetExtraLife) {
            theInGameMenu.PopIn();
            gotExtraLifeThisTouch = true;
            // The 75 shown to the player matches the 0.75 used in NumBlobsRequiredForExtraLife.
            EnqueueMessagePreLocalized(Localization.String("SCORE_ATTACK_EXTRA_TOUCH_EARNED_HEADER"), Localization.String("SCORE_ATTACK_EXTRA_TOUCH_EARNED_SUBHEADER", Localization.Number(75)));
            NumTouchesLeft += 1;
            numConsecutiveTouchesGained++;
        }
    }

    /// <summary>
    /// The touch count is checked only after the reactions finish, so a touch earned during them
    /// keeps the round going.
    /// </summary>
    private void UpdatePlayingWaitingForChainReactions() {
        if (AreChainReactionsFinished()) {
            bool gameFinished = NumTouchesLeft == 0;
            if (gameFinished) {
                stateMachine.Event(Event.StartTransitionOut);
            }
            else{
                playingStateMachine.Event(PlayingEvent.ChainReactionsFinished);
            }
        }
    }

    private void EntryTransitionOut() {
        TransitionOutBlobs();
    }

    private void UpdateTransitionOut() {
        // Waits for both the blob exit and any queued messages before choosing how to leave.
        if (AreBlobsFinishedTransitioningOut() && AreMessagesComplete()) {
            if (midGameQuit) {
                AchievementManager.Instance.SendAchievements();
                GameObject.Destroy(theInGameMenu.gameObject);
                GameStateController.Instance.OnGameFinished();
            }
            else{
                stateMachine.Event(Event.StartEndOfLevelBreakdown);
            }
        }
    }

    /// <summary>
    /// Pops out the in-game menu, sends achievements and builds the game-over screen with the final
    /// score.
    /// </summary>
    private void EntryEndOfLevelBreakdown() {
        theInGameMenu.PopOut();
        AchievementManager.Instance.SendAchievements();

        bool didSetNewHighscore = false;
        string newHighScoreString = didSetNewHighscore ? Localization.String("NEW_HIGH_SCORE") : string.Empty;
        TwoButtonMenuScreen twoButtonMenu = UIUtil.Instance.CreateTwoButtonMenuScreen();
        twoButtonMenu.HeaderTextKey = "GAME_OVER";

        string scoreString = Localization.String("SCORE_LABEL", Localization.Number(Score));
        twoButtonMenu.SubHeaderTextPreLocalized = scoreString + "\n" + newHighScoreString;

        twoButtonMenu.leftButton.textKey = "BACK_TO_MENU";
        twoButtonMenu.leftButton.callback = () => {                      
            GameObject.Destroy(theInGameMenu.gameObject);
            GameStateController.Instance.OnGameFinished();
        };

        twoButtonMenu.rightButton.textKey = "RETRY";
        // Retry reopens the powerup screen, and pressing START there fires StartPlaying from this
        // state.
        twoButtonMenu.rightButton.callback = () => {
            StartGame(0);
        };

        // Hardware back or menu ends the game like the left button.
        twoButtonMenu.AddHardwareCallback(() => {                 
            GameObject.Destroy(theInGameMenu.gameObject);
            GameStateController.Instance.OnGameFinished();
        }, KeyCode.Menu, KeyCode.Escape);

        // Moves the score text off screen once the game-over screen has been built.
        levelScoreText.MoveOut();
    }
}
