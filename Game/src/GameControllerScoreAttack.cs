/*
 * Runs score-attack mode: the player has a limited number of touches, each blob killed adds a
 * point, and each new wave of blobs grows with the current score. A top-level state machine moves
 * Playing to TransitionOut to EndOfLevelBreakdown, and while Playing a nested machine cycles
 * WaitingForRespawns, WaitingForTouch and WaitingForChainReactions. Killing enough of a wave earns
 * an extra touch, and reaching the next checkpoint score refills touches to START_TOUCHES and
 * saves that checkpoint to PlayerPrefs. The run ends when a touch's chain reactions finish with no
 * touches left, or on quit; the breakdown then tests for a high score and offers a retry.
 */
using UnityEngine;
using System;

public class GameControllerScoreAttack : GameController
{
    private enum State
    {
        Playing,
        TransitionOut,
        EndOfLevelBreakdown
    }

    private enum PlayingState
    {
        WaitingForTouch,
        WaitingForChainReactions,
        WaitingForRespawns
    }

    private enum Event
    {
        StartPlaying,
        StartTransitionOut,
        StartEndOfLevelBreakdown
    }

    private enum PlayingEvent
    {
        Start,
        PlayerTouched,
        ChainReactionsFinished,
        RespawnsFinished
    }

    private StateMachine<State, Event> stateMachine = new StateMachine<State, Event>();
    /// <summary>
    /// Created anew in EntryPlaying on each run, so a retry starts from a fresh nested machine.
    /// </summary>
    private StateMachine<PlayingState, PlayingEvent> playingStateMachine;

    private const int START_TOUCHES = 5;
    private const int checkPointArrSize = 5;
    /// <summary>
    /// Filled in Awake with five successive checkpoints from 0, each computed from the one before.
    /// </summary>
    private int[] checkPointArr = new int[checkPointArrSize];
    /// <summary>
    /// Count of touches in a row that each earned an extra touch; reset when a touch resolves
    /// without one.
    /// </summary>
    private int numConsecutiveTouchesGained;

    /// <summary>
    /// Size of the current wave; BlobCount and the extra-touch threshold are measured against it.
    /// </summary>
    private int numBlobsSpawnedThisTouch;
    /// <summary>
    /// Set on the kill that earns an extra touch and cleared when the next touch is made, so each
    /// touch earns at most one.
    /// </summary>
    private bool gotExtraLifeThisTouch;
    /// <summary>
    /// Score of the last checkpoint reached or continued from; the next checkpoint is always
    /// computed from it.
    /// </summary>
    private int checkpointStartScore;

    /// <summary>
    /// False for the first wave of a run and true for the waves after it; passed to SetupGame.
    /// </summary>
    private bool shouldLerpCameraOrtho;

    private int numTouchesLeft;
    private int NumTouchesLeft
    {
        get { return numTouchesLeft; }
        set 
        { 
            numTouchesLeft = value; 
            TouchDisplayManager.Instance.SetNumTouchesLeft(numTouchesLeft);
        }
    }

    private int Score
    {
        // The score lives in the score display's primary number, with no separate field.
        get { return levelScoreText.PrimaryNumber; }
        set { levelScoreText.PrimaryNumber = value; }
    }

    private int NumBlobsRequiredForExtraLife
    {
        get
        {
            float percentToTrigger = .75f; //"75%";
            // Three quarters of the wave, rounded: 12 blobs need 9.
            int numRequired = Mathf.RoundToInt(percentToTrigger * numBlobsSpawnedThisTouch);
            return numRequired;
        }
    }

	#region Unity Life Cycle

	protected override void Awake()
	{
		base.Awake();

        StartStateMachine();

        TouchDisplayManager.Instance.OnEnterGameScoreAttack();

        //Calculate Checkpoints
        checkPointArr[0] = GetCheckpointForStartScore(0);
        for (int i = 1; i < checkPointArr.Length; i++)
        {
            // Each entry chains from the previous one, starting with 50 (see
            // GetCheckpointForStartScore).
            checkPointArr[i] = GetCheckpointForStartScore(checkPointArr[i - 1]);
        }

		theInGameMenu.fullMenuHeaderText = "SCORE_ATTACK_MODE_HEADER";
		theInGameMenu.leftButtonData.textKey = "QUIT";
		// Quitting sets midGameQuit so UpdateTransitionOut closes the game rather than showing the
		// breakdown.
		theInGameMenu.leftButtonData.callback = delegate
		{
			midGameQuit = true;
			theInGameMenu.PopOutFullPauseMenu();
			levelScoreText.MoveOut();
            LevelBackgroundObjectManager.Instance.DefaultLevelBackground();
            stateMachine.Event(Event.StartTransitionOut);
		};
	}

    #endregion

    #region State Machine

    private void StartStateMachine()
    {
        stateMachine.SetupState(State.Playing, EntryPlaying, null, UpdatePlaying);
        stateMachine.SetupState(State.TransitionOut, EntryTransitionOut, null, UpdateTransitionOut);
        stateMachine.SetupState(State.EndOfLevelBreakdown, EntryEndOfLevelBreakdown, null, null);

        // StartPlaying is registered both from null and from EndOfLevelBreakdown, so the same
        // event begins the first run and any later run.
        stateMachine.SetupEvent(Event.StartPlaying, null, State.Playing);
        stateMachine.SetupEvent(Event.StartPlaying, State.EndOfLevelBreakdown, State.Playing);
        stateMachine.SetupEvent(Event.StartTransitionOut, State.Playing, State.TransitionOut);
        stateMachine.SetupEvent(Event.StartEndOfLevelBreakdown, State.TransitionOut, State.EndOfLevelBreakdown);
    }

    protected override void DoTick()
    {
        stateMachine.Update();
    }

    #endregion

    #region Public Game Control

    public override void StartGame(int startLevelOverride)
	{
        // A nonzero override is used as the starting checkpoint score, skipping the prompt.
        if (startLevelOverride != 0)
        {
            InitializeGameWithCheckpointScore(startLevelOverride);
            return;
        }

        // Zero means no saved checkpoint.
        int savedStartPoint = PlayerPrefs.GetInt(Util.ChallengeCheckpointSaveGameKey, 0);
        if (savedStartPoint != 0)
        {
            ThreeButtonMenuScreen menu = UIUtil.Instance.CreateThreeButtonMenuScreen();
            menu.HeaderTextKey = "SCORE_ATTACK_MODE_HEADER";
            menu.SubHeaderTextPreLocalized = Localization.String("SCORE_ATTACK_MODE_CURRENT_CHECKPOINT", Localization.Number(savedStartPoint))
                + "\n\n" + Localization.String("SCORE_ATTACK_NEXT_CHECKPOINT_AT", Localization.Number(GetCheckpointForStartScore(savedStartPoint)));

            menu.centerButton.textKey = "START_OVER";
            menu.centerButton.callback = delegate
            {
                InitializeGameWithCheckpointScore(0);
            };

            menu.rightButton.textKey = "CONTINUE";
            menu.rightButton.callback = delegate 
            {
                // Counts checkpoint steps from 0 until the saved score is reached to pick the
                // background; saved 50 takes one step (0 to 50), giving background 1. Each step
                // adds at least 50, so the loop ends.
                int numBackgroundChange = 0;
                int nextCheckPoint = 0;
                while(nextCheckPoint < savedStartPoint)
                {
                    nextCheckPoint = GetCheckpointForStartScore(nextCheckPoint);
                    numBackgroundChange++;
                }
                LevelBackgroundObjectManager.Instance.JumpToLevelBackground(numBackgroundChange);
                InitializeGameWithCheckpointScore(savedStartPoint);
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
            InitializeGameWithCheckpointScore(0);
        }

	}

    private void InitializeGameWithCheckpointScore(int startScore)
    {
        // Must be set before StartPlaying, since EntryPlaying reads it for the display and the
        // next checkpoint.
        checkpointStartScore = startScore;
        stateMachine.Event(Event.StartPlaying);
    }

    #endregion

    #region Respawn & Level Set Up Stuff

    public override int BlobCount()
    {
        return numBlobsSpawnedThisTouch;
    }
	
	protected override bool ShouldSpawnSpecialExplosion()
	{
		return gotExtraLifeThisTouch;
	}

    private static int GetDesiredBlobsForScore(int score)
    {
        // Score 0 gives 0 + 4 = 4 blobs; score 100 gives 100^0.7 ≈ 25.1, truncated to 25, plus 4 =
        // 29. Any non-negative score asks for at least 4.
        return (int)Mathf.Pow(score, .7f) + 4; 
    }

    public static int GetCheckpointForStartScore(int startScore)
    {
        // Simulates checkPointArrSize rounds, each adding three quarters (truncated) of the blob
        // count the running score would spawn. From 0 the blob counts 4, 6, 7, 9, 11 add 3, 4, 5,
        // 6, 8, totalling 26.
        int lastScoreToBeat = startScore;
        for (int i = 0; i < checkPointArrSize; i++)
        {
            int numBlobsToSpawn = GetDesiredBlobsForScore(lastScoreToBeat);
            lastScoreToBeat += (int)(numBlobsToSpawn * .75f);
        }

        //round off to 50s
        int newCheckpoint = 50 * (lastScoreToBeat / 50);
        // The result is at least 50 above the start, so from 0 the simulated 26 floors to 0 and
        // the checkpoint becomes 50; successive checkpoints are thus always at least 50 apart.
        int lastCheckpointPlusMin = startScore + 50;
        return Mathf.Max(newCheckpoint, lastCheckpointPlusMin);
    }

    private int GetNextCheckpoint()
    {
        // Moves forward whenever TestCheckpoint updates checkpointStartScore.
        return GetCheckpointForStartScore(checkpointStartScore);
    }

    private string GetNextCheckpointString()
    {
        return Localization.String("SCORE_ATTACK_NEXT_CHECKPOINT_AT", Localization.Number(GetNextCheckpoint()));
    }

    private void SetupGameForScore(int score)
    {
        int numBlobsToSpawn = GetDesiredBlobsForScore(score);
        float screenRatio = 0.35f;
        SetupGame(numBlobsToSpawn, screenRatio, shouldLerpCameraOrtho);
        // Stored for BlobCount and the extra-touch threshold in DoOnBlobKilled.
        numBlobsSpawnedThisTouch = numBlobsToSpawn;
    }

    #endregion

    #region Playing

    private void EntryPlaying()
    {
        // The first wave of a run is set up without the camera lerp;
        // EntryPlayingWaitingForRespawns turns it on after that wave.
        shouldLerpCameraOrtho = false;
        NumTouchesLeft = START_TOUCHES; 

        levelScoreText.InitScoreAttackModeWithStartScoreAndCheckpoint(checkpointStartScore, GetNextCheckpoint());

        EnqueueMessagePreLocalized(Localization.String("SCORE_ATTACK_MODE_HEADER"), GetNextCheckpointString());
        // The nested machine must exist before the Start event below; Start leads to
        // WaitingForRespawns, whose entry spawns the first wave.
        SetupPlayingStateMachine();

        theInGameMenu.PopIn();

        playingStateMachine.Event(PlayingEvent.Start);
    }

    private void UpdatePlaying()
    {
        playingStateMachine.Update();
    }

    private void SetupPlayingStateMachine()
    {
        playingStateMachine = new StateMachine<PlayingState, PlayingEvent>();

        playingStateMachine.SetupState(PlayingState.WaitingForTouch, EntryPlayingWaitingForTouch, ExitPlayingWaitingForTouch, UpdatePlayingWaitingForTouch);
        playingStateMachine.SetupState(PlayingState.WaitingForChainReactions, null, null, UpdatePlayingWaitingForChainReactions);
        playingStateMachine.SetupState(PlayingState.WaitingForRespawns, EntryPlayingWaitingForRespawns, null, UpdatePlayingWaitingForRespawns);

        playingStateMachine.SetupEvent(PlayingEvent.Start, null, PlayingState.WaitingForRespawns);
        playingStateMachine.SetupEvent(PlayingEvent.PlayerTouched, PlayingState.WaitingForTouch, PlayingState.WaitingForChainReactions);
        playingStateMachine.SetupEvent(PlayingEvent.ChainReactionsFinished, PlayingState.WaitingForChainReactions, PlayingState.WaitingForRespawns);
        playingStateMachine.SetupEvent(PlayingEvent.RespawnsFinished, PlayingState.WaitingForRespawns, PlayingState.WaitingForTouch);
    }

    private void EntryPlayingWaitingForRespawns()
    {
        // Wave size follows the score reached so far, so waves grow as the run goes on.
        SetupGameForScore(Score);
        shouldLerpCameraOrtho = true;
    }

    private void UpdatePlayingWaitingForRespawns()
    {
        if (AreBlobsFinishedSpawning())
        {
            playingStateMachine.Event(PlayingEvent.RespawnsFinished);
        }
    }

    private void EntryPlayingWaitingForTouch()
    {
        // Resets the background before each touch, since DoOnBlobKilled lerps it toward the
        // extra-touch threshold during the touch.
        LevelBackgroundObjectManager.Instance.Reset();
    }

    private void UpdatePlayingWaitingForTouch()
    {
        if (Input.GetMouseButtonDown(0) && !theInGameMenu.IsMouseDownCornerButton() && !theInGameMenu.IsFullMenuOut)
        {
            Vector3 touchPosition = GetWorldMousePosition();
            SpawnTouchExplosionAt(touchPosition);
            // The touch is spent in ExitPlayingWaitingForTouch, registered as this state's exit.
            playingStateMachine.Event(PlayingEvent.PlayerTouched);
        }
    }

    private void ExitPlayingWaitingForTouch()
    {
        // At zero the in-game menu pops out, but the run only ends after this touch's chain
        // reactions, which can still add touches.
        NumTouchesLeft--;
        if (NumTouchesLeft == 0)
        {
            theInGameMenu.PopOut();
        }

        // gotExtraLifeThisTouch still holds the result of the touch just resolved, so a touch
        // without an extra touch breaks the streak before the flag is cleared for the new touch.
        if (!gotExtraLifeThisTouch)
        {
            numConsecutiveTouchesGained = 0;
        }
        gotExtraLifeThisTouch = false;
    }

    #endregion

    #region Respawn & Level Set Up Stuff

    protected override void DoOnBlobKilled()
	{
		Score++;
        int numBlobsAlive = CalcNumBlobsAlive();
		
		// Board clear adds 10 bonus points on top of the kill's point.
		if (numBlobsAlive == 0)
		{
            AchievementManager.Instance.SetAchievementScoreAttackBoardClear(Score);
            int bonusForCompleteDestructionPoints = 10;
			EnqueueMessagePreLocalized(
				Localization.String("ALL_SPLODES_DESTROYED_HEADER"),
				Localization.String("POINTS_ADDED", Localization.Number(bonusForCompleteDestructionPoints)));
			Score += bonusForCompleteDestructionPoints;
		}

		int numBlobsDead = numBlobsSpawnedThisTouch - numBlobsAlive;

		// Fraction of the extra-touch threshold, e.g. 6 dead of 9 required gives 0.67. A wave is
		// at least 4 blobs, so the threshold is at least 3 and never zero.
		LevelBackgroundObjectManager.Instance.LerpToPercentageComplete(numBlobsDead / (float)NumBlobsRequiredForExtraLife);
		if (!gotExtraLifeThisTouch && numBlobsDead >= NumBlobsRequiredForExtraLife)
		{
            theInGameMenu.PopIn();
            AchievementManager.Instance.SetAchievementScoreAttackExtraTouch(numBlobsDead);
			gotExtraLifeThisTouch = true;
			EnqueueMessagePreLocalized(
				Localization.String("SCORE_ATTACK_EXTRA_TOUCH_EARNED_HEADER"),
				Localization.String("SCORE_ATTACK_EXTRA_TOUCH_EARNED_SUBHEADER", Localization.Number(75)));
			NumTouchesLeft++;
            numConsecutiveTouchesGained++;
            // Six touches needs touches above the start count, e.g. a checkpoint earlier in the
            // same chain refilling to five before this extra touch.
            if (NumTouchesLeft == START_TOUCHES+1)
            {
                AchievementManager.Instance.SetAchievementScoreAttackExtraTouchAndCheckpoint();
            }
            // Reported from the second extra touch in a row onward.
            if (numConsecutiveTouchesGained > 1)
            {
                AchievementManager.Instance.SetAchievementScoreAttackConsecutiveExtraTouches(numConsecutiveTouchesGained);
            }
            
        }

		// Runs after every kill and advances at most one checkpoint per call; checkpoints are at
		// least 50 apart while a kill adds at most 11 points.
		TestCheckpoint();
    }

    private void UpdatePlayingWaitingForChainReactions()
    {
        if (AreChainReactionsFinished())
        {
            // Touches gained during the chain count here, so an extra touch or checkpoint on the
            // last touch keeps the run going.
            if (NumTouchesLeft == 0)
                stateMachine.Event(Event.StartTransitionOut);
            else
                playingStateMachine.Event(PlayingEvent.ChainReactionsFinished);
        }
    }

	#endregion

	#region Checkpoint Scoring Stuff

	private void TestCheckpoint()
    {
        int nextCheckpoint = GetNextCheckpoint();
        if(Score >= nextCheckpoint)
        {
            theInGameMenu.PopIn();
            // Advancing the start score moves GetNextCheckpoint on to the following checkpoint.
            checkpointStartScore = nextCheckpoint;

            // Only a higher checkpoint overwrites the saved one, so Continue offers the best
            // checkpoint reached.
            int highestCheckPoint = PlayerPrefs.GetInt(Util.ChallengeCheckpointSaveGameKey, 0);
            if (highestCheckPoint < checkpointStartScore)
            {
            	PlayerPrefs.SetInt(Util.ChallengeCheckpointSaveGameKey, checkpointStartScore);
            	PlayerPrefs.Save();
            }

            NumTouchesLeft = START_TOUCHES; //reset

            levelScoreText.SecondaryNumber = GetNextCheckpoint();

            string message = Localization.String("TOUCHES_REFILLED")
                + "\n" + GetNextCheckpointString();

            EnqueueMessagePreLocalized(Localization.String("SCORE_ATTACK_CHECKPOINT_REACHED"), message);
            LevelBackgroundObjectManager.Instance.NextLevelBackground();
            AchievementManager.Instance.SetAchievementScoreAttackCheckpointReached(Score);
        }
    }
    
    private void EntryTransitionOut()
    {
        TransitionOutBlobs();
    }
    
    private void UpdateTransitionOut()
    {
        // Waits for blobs to leave and queued messages to finish before closing or showing the
        // breakdown.
        if (AreBlobsFinishedTransitioningOut() && AreMessagesComplete())
        {
            if (midGameQuit)
            {
				// On quit achievements are sent here; the normal path sends them in
				// EntryEndOfLevelBreakdown.
				AchievementManager.Instance.SendAchievements();
				Destroy(theInGameMenu.gameObject);
                GameStateController.Instance.OnGameFinished();
            }
            else
            {
                stateMachine.Event(Event.StartEndOfLevelBreakdown);
            }
        }
    }
    
    private void EntryEndOfLevelBreakdown()
    {
        theInGameMenu.PopOut();
        int nextCheckpoint = GetNextCheckpoint();
        // Ending one point short of the next checkpoint earns the near-miss achievement.
        if (Score == nextCheckpoint - 1)
        {
            AchievementManager.Instance.SetAchievementScoreAttackCheckpointAlmostReached(Score);
        }
		AchievementManager.Instance.SendAchievements();
       

        Analytics.StatRecordScoreAttackModeStatus(Score, GetNextCheckpoint());
        bool gotNewHighScore = HighScoreManager.Instance.TestNewHighScore(Score);
        string newHighScoreString = gotNewHighScore ? Localization.String("NEW_HIGH_SCORE") : string.Empty;
        
        TwoButtonMenuScreen menu = UIUtil.Instance.CreateTwoButtonMenuScreen();
        menu.HeaderTextKey = "GAME_OVER";

        string scoreString = Localization.String("SCORE_LABEL", Localization.Number(Score));
        menu.SubHeaderTextPreLocalized = scoreString + "\n" + newHighScoreString;

        menu.leftButton.textKey = "BACK_TO_MENU";
        menu.leftButton.callback = delegate
        {
            Destroy(theInGameMenu.gameObject);
            GameStateController.Instance.OnGameFinished(); 
        };

        menu.rightButton.textKey = "RETRY";
        // Retry goes back through StartGame, so a saved checkpoint brings up the continue prompt
        // again.
        menu.rightButton.callback = delegate{ StartGame(0); };

        menu.AddHardwareCallback(delegate
        {
            Destroy(theInGameMenu.gameObject);
            GameStateController.Instance.OnGameFinished();
        }, KeyCode.Menu, KeyCode.Escape);

        levelScoreText.MoveOut();
    }

	#endregion
}
