/*
 * Runs one challenge-mode level as a state machine driven from DoTick. Presentation spawns the
 * level's blobs and shows its requirements, Playing allows a single touch and then waits for the
 * chain reactions, TransitionOut clears the board, and EndOfLevelBreakdown records the result and
 * offers the next level or a retry. initializationData holds the current level's numbers and is
 * replaced on each InitializeGameOnLevel call, so it must be set before any state reads it. Level
 * progress goes to PlayerPrefs as soon as the win threshold is reached, and StartGame reads it
 * back to offer Continue.
 */
using UnityEngine;

public class GameControllerChallenge : GameController
{
    private enum State
    {
        Presentation,
        Playing,
        TransitionOut,
        EndOfLevelBreakdown
    }

    private enum Event
    {
        StartPresentation,
        StartPlaying,
        StartTransitionOut,
        StartEndOfLevelBreakdown
    }

    /// <summary>
    /// Levels per background. Continuing from saved level 12 jumps to background 12 / 5 = 2, and
    /// the Next Level button advances the background whenever the level being entered is a multiple
    /// of 5.
    /// </summary>
    private const int xLevelsTillBackgroundChange = 5;

    private StateMachine<State, Event> stateMachine = new StateMachine<State, Event>();

    /// <summary>
    /// Recomputed on each kill as spawned minus alive, and reset to zero on entering Presentation.
    /// </summary>
    private int numBlobsDestroyed;
    /// <summary>
    /// Guards the win save and message in DoOnBlobKilled so they happen once per level; cleared on
    /// entering Playing.
    /// </summary>
    private bool didNotifyOfGameWon;

    private ChallengeInitializationData initializationData;

    /// <summary>
    /// Challenge mode gives one touch per level; the setter mirrors it to the touch display as 1 or
    /// 0.
    /// </summary>
    private bool canTouch = true;
    private bool CanTouch
    {
        get { return canTouch; }
        set
        {
            canTouch = value;
            TouchDisplayManager.Instance.SetNumTouchesLeft(canTouch ? 1 : 0);
        }
    }

	protected override void Awake()
	{
		base.Awake();

        // States and events must be registered before StartGame or the quit callback sends any
        // event.
        StartStateMachine();

		TouchDisplayManager.Instance.OnEnterGameChallenge();
		
		theInGameMenu.fullMenuHeaderText = "CHALLENGE_MODE_HEADER";
		theInGameMenu.leftButtonData.textKey = "QUIT";
		theInGameMenu.leftButtonData.callback = delegate
		{
			midGameQuit = true;
			theInGameMenu.PopOutFullPauseMenu();
			levelScoreText.MoveOut();
			LevelBackgroundObjectManager.Instance.DefaultLevelBackground();
			AchievementManager.Instance.SendAchievements();
			stateMachine.Event(Event.StartTransitionOut);
		};
	}

    private void StartStateMachine()
    {
        // Each state is paired with this class's Entry, Exit and Update methods where it has them.
        stateMachine.SetupState(State.Presentation, EntryPresentation, null, UpdatePresentation);
        stateMachine.SetupState(State.Playing, EntryPlaying, null, UpdatePlaying);
        stateMachine.SetupState(State.TransitionOut, EntryTransitionOut, ExitTransitionOut, UpdateTransitionOut);
        stateMachine.SetupState(State.EndOfLevelBreakdown, EntryEndOfLevelBreakdown, null, null);

        stateMachine.SetupEvent(Event.StartPresentation, null, State.Presentation);
        stateMachine.SetupEvent(Event.StartPlaying, State.Presentation, State.Playing);
        stateMachine.SetupEvent(Event.StartTransitionOut, State.Playing, State.TransitionOut);
        stateMachine.SetupEvent(Event.StartEndOfLevelBreakdown, State.TransitionOut, State.EndOfLevelBreakdown);

        // StartPresentation is registered a second time from EndOfLevelBreakdown, so the same
        // event begins the first level and every level chosen from the breakdown menu.
        stateMachine.SetupEvent(Event.StartPresentation, State.EndOfLevelBreakdown, State.Presentation);
    }

    protected override void DoTick()
    {
        stateMachine.Update();
    }

    #region Game State Control

    public override void StartGame(int levelOverride)
    {
        // A nonzero override skips the saved-progress prompt and starts that level directly.
        if (levelOverride != 0)
        {
            InitializeGameOnLevel(levelOverride);
            return;
        }

        // A stored level of 0 counts as no progress, since level 0 is where a fresh game starts
        // anyway.
        int startLevel = PlayerPrefs.GetInt(Util.EndlessSaveGameLevelKey, 0);
        if (startLevel != 0)
        {
            // Set before building the menu because GetCurrentLevelString and
            // GetCurrentLevelRequirementsString read initializationData.
            initializationData = new ChallengeInitializationData(startLevel);
            ThreeButtonMenuScreen menu = UIUtil.Instance.CreateThreeButtonMenuScreen();
            menu.HeaderTextKey = "CHALLENGE_MODE_HEADER";
            menu.SubHeaderTextPreLocalized = GetCurrentLevelString() + "\n\n" + GetCurrentLevelRequirementsString();

            menu.centerButton.textKey = "START_OVER";
            menu.centerButton.callback = delegate
            {
                InitializeGameOnLevel(0);
            };

            menu.rightButton.textKey = "CONTINUE";
            menu.rightButton.callback = delegate
            {
                // The background is jumped before InitializeGameOnLevel, which itself calls
                // LevelBackgroundObjectManager.Reset.
                LevelBackgroundObjectManager.Instance.JumpToLevelBackground(startLevel / xLevelsTillBackgroundChange);
                InitializeGameOnLevel(startLevel);
            };

            menu.leftButton.textKey = "BACK_TO_MENU";
            menu.leftButton.callback = delegate
            {
                Destroy(theInGameMenu.gameObject);
                GameStateController.Instance.OnGameFinished();
            };

            menu.AddHardwareCallback(delegate
            {
                Destroy(theInGameMenu.gameObject);
                GameStateController.Instance.OnGameFinished();
            }, KeyCode.Menu, KeyCode.Escape);
        }
        else
        {
            InitializeGameOnLevel(0);
        }
	}

    /// <summary>
    /// Fires StartPresentation, whose entry method spawns the blobs using the data built here.
    /// </summary>
    private void InitializeGameOnLevel(int level)
    {
        LevelBackgroundObjectManager.Instance.Reset();
        initializationData = new ChallengeInitializationData(level);
        stateMachine.Event(Event.StartPresentation);
    }

    #endregion

    #region Blob Count & Kill Callback

    public override int BlobCount()
    {
        // Reads initializationData, so it is only valid once a level has been initialised.
        return initializationData.NumBlobsToSpawn;
    }

    private bool DestroyedEnoughBlobsToWin()
    {
        // Example: with NumBlobsToWin 5, destroying 5 or more wins and 4 does not.
        return numBlobsDestroyed >= initializationData.NumBlobsToWin;
    }

	protected override bool ShouldSpawnSpecialExplosion()
	{
		// Returns true from the kill that meets the win target onward.
		return DestroyedEnoughBlobsToWin();
	}
	
	#endregion

	#region Presentation

	private string GetCurrentLevelString()
    {
        // Levels are stored zero-based and shown one-based, so Level 0 displays as 1.
        return Localization.String("CHALLENGE_MODE_CURRENT_LEVEL", Localization.Number(initializationData.Level + 1));
    }

    private string GetCurrentLevelRequirementsString()
    {
        return Localization.String("CHALLENGE_MODE_CURRENT_LEVEL_REQUIREMENTS", 
            Localization.Number(initializationData.NumBlobsToWin),
            Localization.Number(initializationData.NumBlobsToSpawn));
    }

    private void EntryPresentation()
    {
        SetupGame(initializationData.NumBlobsToSpawn, initializationData.BlobScreenRatio, false);

		// Touch and kill count are reset on entry, so a retry or next level starts clean.
		CanTouch = true;
		numBlobsDestroyed = 0;

        string headerText = GetCurrentLevelString();
        string subHeaderText = GetCurrentLevelRequirementsString();
        EnqueueMessagePreLocalized(headerText, subHeaderText);

        levelScoreText.InitChallengeModeWithTarget(initializationData.NumBlobsToWin);
    }

    private void UpdatePresentation()
    {
        // Playing is entered only after spawning finishes, so no touch is read while blobs are
        // still appearing.
        if (AreBlobsFinishedSpawning())
        {
            theInGameMenu.PopIn();
            stateMachine.Event(Event.StartPlaying);
        }
    }

	#endregion

	#region Playing

	private void EntryPlaying()
	{
		didNotifyOfGameWon = false;
	}

	protected override void DoOnBlobKilled()
	{
		int numBlobsAlive = CalcNumBlobsAlive();
		// Derived from the live count rather than counted up. Example: 10 spawned and 7 alive
		// gives 3.
		numBlobsDestroyed = initializationData.NumBlobsToSpawn - numBlobsAlive;

		levelScoreText.PrimaryNumber = numBlobsDestroyed;
		// Fraction of the win target, e.g. 3 of 5 gives 0.6; it goes past 1 once more than the
		// target is destroyed.
		LevelBackgroundObjectManager.Instance.LerpToPercentageComplete(numBlobsDestroyed / (float)initializationData.NumBlobsToWin);

		if (!didNotifyOfGameWon && DestroyedEnoughBlobsToWin())
		{
            // The next level is saved the moment the target is reached, so quitting during the
            // remaining chain reactions still keeps the progress.
            PlayerPrefs.SetInt(Util.EndlessSaveGameLevelKey, initializationData.NextLevel);
            PlayerPrefs.Save();
            EnqueueMessagePreLocalized(
				Localization.String("CHALLENGE_MODE_LEVEL_WON_HEADER"),
				Localization.String("CHALLENGE_MODE_LEVEL_WON_SUBHEADER"));

			didNotifyOfGameWon = true;
		}

		// Can be queued right after the win message when the last blob's kill also meets the
		// target.
		if (numBlobsAlive == 0)
		{
			EnqueueMessagePreLocalized(
				Localization.String("ALL_SPLODES_DESTROYED_HEADER"),
				Localization.String("CHALLENGE_MODE_ALL_DESTROYED_SUBHEADER"));
		}
    }

	private void UpdatePlaying()
	{
		if (CanTouch)
		{
			// Clicks on the corner button or while the full menu is open do not use up the touch.
			if (Input.GetMouseButtonDown(0) && !theInGameMenu.IsMouseDownCornerButton() && !theInGameMenu.IsFullMenuOut)
			{
				SpawnTouchExplosionAt(GetWorldMousePosition());
				// After the single touch, later frames fall to the else branch and wait for chain
				// reactions before leaving Playing.
				CanTouch = false;
				theInGameMenu.PopOut();
			}
		}
		else if (AreChainReactionsFinished())
		{
            stateMachine.Event(Event.StartTransitionOut);
        }
	}

    #endregion

    #region Transition Out

    private void EntryTransitionOut()
    {
        TransitionOutBlobs();
    }

    private void ExitTransitionOut()
    {
        levelScoreText.MoveOut();
    }

	private void UpdateTransitionOut()
	{
        // Waits for both the blobs and the queued messages, so win or all-destroyed messages are
        // shown before the game ends or the breakdown opens.
        if (AreBlobsFinishedTransitioningOut() && AreMessagesComplete())
		{
            if (midGameQuit)
            {
                Destroy(theInGameMenu.gameObject);
                GameStateController.Instance.OnGameFinished();
            }
            else
            {
                stateMachine.Event(Event.StartEndOfLevelBreakdown);
            }
        }
    }

    #endregion

    #region End of Level Breakdown

    private void EntryEndOfLevelBreakdown()
	{
        // Records the zero-based level with 1 for a win and 0 for a loss.
        Analytics.StatRecordChallengeModeStatus(initializationData.Level, DestroyedEnoughBlobsToWin() ? 1 : 0);
        Debug.Log("End of Challenge Level " + (initializationData.Level + 1) + ". Spawned " + initializationData.NumBlobsToSpawn + ": Required " + initializationData.NumBlobsToWin + ": Popped " + numBlobsDestroyed);

        // Only one of these three fires. With NumBlobsToWin 5 and NumBlobsToSpawn 8, destroying 4
        // gives the almost achievement, 5 the exact one and 8 the all-popped one; if both counts
        // are equal the exact branch wins because it is checked first.
        if (initializationData.NumBlobsToWin - 1 == numBlobsDestroyed)
        {
            AchievementManager.Instance.SetAchievementChallengeAlmostPopped(1 + initializationData.Level);
        }
        else if (initializationData.NumBlobsToWin == numBlobsDestroyed)
        {
            AchievementManager.Instance.SetAchievementChallengeExactPopped(1 + initializationData.Level);
        }
        else if (initializationData.NumBlobsToSpawn == numBlobsDestroyed)
        {
            AchievementManager.Instance.SetAchievementChallengeAllPopped(1 + initializationData.Level);
        }

        // Cleared covers any result from the win target up to the spawn count, e.g. 5 to 8 in the
        // example above; achievement levels are passed one-based.
        if (numBlobsDestroyed >= initializationData.NumBlobsToWin && numBlobsDestroyed <= initializationData.NumBlobsToSpawn)
        {
            AchievementManager.Instance.SetAchievementChallengeCleared(1 + initializationData.Level);
        }
        AchievementManager.Instance.SendAchievements();

        TwoButtonMenuScreen menu = UIUtil.Instance.CreateTwoButtonMenuScreen();

        menu.leftButton.textKey = "BACK_TO_MENU";
        menu.leftButton.callback = delegate
        {
            Destroy(theInGameMenu.gameObject);
            GameStateController.Instance.OnGameFinished();
        };
        menu.SubHeaderTextPreLocalized = Localization.String("CHALLENGE_MODE_LEVEL_BREAKDOWN", Localization.Number(numBlobsDestroyed), Localization.Number(initializationData.NumBlobsToWin));

        if (DestroyedEnoughBlobsToWin())
        {
            menu.HeaderTextKey = "YOU_WIN";

            menu.rightButton.textKey = "NEXT_LEVEL";
            menu.rightButton.callback = delegate 
            {
                // The background advances when entering a level that is a multiple of 5, matching
                // the level / 5 jump used by Continue.
                if((initializationData.NextLevel) % xLevelsTillBackgroundChange == 0)
                {
                    LevelBackgroundObjectManager.Instance.NextLevelBackground();
                }   
                InitializeGameOnLevel(initializationData.NextLevel); 
            };
        }
        else
        {
            menu.HeaderTextKey = "YOU_LOSE";

            menu.rightButton.textKey = "RETRY";
            // Retry reinitialises the same level; the saved progress is left as it is.
            menu.rightButton.callback = delegate { InitializeGameOnLevel(initializationData.Level); };
        }

        menu.AddHardwareCallback(delegate
        {
            Destroy(theInGameMenu.gameObject);
            GameStateController.Instance.OnGameFinished();
        }, KeyCode.Menu, KeyCode.Escape);
    }
	
	#endregion
}
