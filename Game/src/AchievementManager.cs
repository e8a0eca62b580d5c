/*
 * Tracks achievement progress as percentages in a singleton. Game code calls the public
 * SetAchievement* methods with a raw value such as a chain length, level or score. Each helper
 * turns that value into a percentage per tier by comparing it with a requirement array, then
 * passes it to SetAchievement. SetAchievement drops any value not above the cached one and keeps
 * the highest pending value per achievement in a queue, which SendAchievements empties. Tier IDs
 * are computed as a head enum value plus an array index, so the enum order must line up with the
 * requirement arrays.
 */
using System.Collections.Generic;

public class GameCenterAchievement
{
}

public class AchievementManager
{
	private const float FullAchievement = 100f;
	
	public enum AchievementList
	{
		// index 0
		MissedTouch = 0,
		
		// index 1-4
		ChainReactionCombo_1,
		ChainReactionCombo_2,
		ChainReactionCombo_3,
		ChainReactionCombo_4,
		
		// index 5-7
		SinglyLinkedReactionCombo_1,
		SinglyLinkedReactionCombo_2,
		SinglyLinkedReactionCombo_3,
		
		// index 8-13
		ChallengeLevelClear_1,
		ChallengeLevelClear_2,
		ChallengeLevelClear_3,
		ChallengeLevelClear_4,
		ChallengeLevelClear_5,
		ChallengeLevelClear_6,
		
		// index 14-17
		ChallengePrecision_1,
		ChallengePrecision_2,
		ChallengePrecision_3,
		ChallengePrecision_4,
		
		// index 18-21
		ChallengeEffort_1,
		ChallengeEffort_2,
		ChallengeEffort_3,
		ChallengeEffort_4,
		
		// index 22-25
		ChallengeTenacity_1,
		ChallengeTenacity_2,
		ChallengeTenacity_3,
		ChallengeTenacity_4,
		
		// index 26-27
		ScoreAttackExtraTouch_1,
		ScoreAttackExtraTouch_2,
		
		// index 28
		ScoreAttackExtraTouchAndCheckpoint,

		// index 29-31
		ScoreAttackExtraConsecutiveTouches_1,
		ScoreAttackExtraConsecutiveTouches_2,
		ScoreAttackExtraConsecutiveTouches_3,
		
		// index 32-37
		ScoreAttackCheckpointReached_1,
		ScoreAttackCheckpointReached_2,
		ScoreAttackCheckpointReached_3,
		ScoreAttackCheckpointReached_4,
		ScoreAttackCheckpointReached_5,
		ScoreAttackCheckpointReached_6,
		
		// index 38-40
		ScoreAttackEffort_1,
		ScoreAttackEffort_2,
		ScoreAttackEffort_3,
		
		// index 41-43
		ScoreAttackTenacity_1,
		ScoreAttackTenacity_2,
		ScoreAttackTenacity_3,
		
		/// <summary>
		/// Count of real achievements; achievementCache is sized from all enum values, so it also
		/// holds a slot for this entry.
		/// </summary>
		MaxAchievements
	}
	
	// Achievements related
	private int[] reqReactionChain = new int[] {5, 10, 15, 20};
	private int[] reqSinglyLinkedReactionChain = new int[] {4, 6, 8};
	private int[] reqChallengeLevelClear = new int[] {5, 10, 20, 30, 40, 50};
	private int[] reqChallengeLevelExtra = new int[] {0, 10, 20, 30};
	private int[] reqExtraTouchGain = new int[] {0, 200};
	private int[] reqConsecutiveTouches = new int[] {2, 4, 6};
	private int[] reqScoreAttackCheckpointReached = new int[] {1, 2, 3, 4, 5, 6};
	private int[] reqScoreAttackCheckpointExtra = new int[] {1, 2, 3};
	
	/// <summary>
	/// Placeholder values; the constructor replaces every entry with a computed score threshold.
	/// </summary>
	private int[] reqScoreAttackCheckpointScore = new int[] {1, 2, 3, 4, 5, 6};
	
	/// <summary>
	/// Pending progress per achievement below 100%, holding only the largest value requested since
	/// the last SendAchievements.
	/// </summary>
	private Dictionary<AchievementList, float> achievementQueue;
	/// <summary>
	/// Highest known progress per achievement, indexed by enum value. It starts at 0 and is only
	/// written when an achievement reaches 100%.
	/// </summary>
	private float[] achievementCache;
	/// <summary>
	/// Longest chain already reported. Nothing in this class resets it, so only a new best triggers
	/// an update.
	/// </summary>
	private int chainCache;
	private int singleChainCache;
	
	private AchievementManager()
	{
		// Builds ascending checkpoint scores by feeding each result back into
		// GameControllerScoreAttack.GetCheckpointForStartScore, starting from a score of 0. The
		// constructor runs when Instance is created, so that call must work at that point.
		reqScoreAttackCheckpointScore[0] = GameControllerScoreAttack.GetCheckpointForStartScore(0);
		for (int i = 1; i < reqScoreAttackCheckpointReached.Length; ++i) {
			reqScoreAttackCheckpointScore[i] = GameControllerScoreAttack.GetCheckpointForStartScore(reqScoreAttackCheckpointScore[i-1]);
		}
		achievementQueue = new Dictionary<AchievementList, float>();
		achievementCache = new float[System.Enum.GetValues(typeof(AchievementList)).Length];
	}
	
	public static readonly AchievementManager Instance = new AchievementManager();
	
	public void UpdateAchievementCache(List<GameCenterAchievement> achievements)
	{
	}
	
	public void SendAchievements()
	{
		achievementQueue.Clear();
	}
	
	public void SetAchievement(AchievementList achievementID, float percentageComplete)
	{
		// Requests of 0% never pass this check while the cache still holds its initial 0.
		if (achievementCache[(int)achievementID] >= percentageComplete) {
			return;
		}
		if (UnityEngine.Debug.isDebugBuild && percentageComplete > 95f) { 
			UnityEngine.Debug.Log("Script: SetAchievement(" + achievementID + "[" + (int)achievementID + "], " + percentageComplete + ")");
		}
		// A completed achievement is recorded in the cache and not queued, so later requests for
		// it return early above.
		if (percentageComplete == FullAchievement) {
			achievementCache[(int)achievementID] = FullAchievement;
			return;
		}
		
		if (!achievementQueue.ContainsKey(achievementID)) {
			achievementQueue.Add(achievementID, percentageComplete);
		} else if (achievementQueue[achievementID] < percentageComplete) {
			achievementQueue[achievementID] = percentageComplete;
		}
	}
	
	private void SetAchievementHelper(int val, AchievementList head, int[] reqArray) 
	{
		for (int i = 0; i < reqArray.Length; ++i) {
			// Tiers the value has reached get 100%, the others val/requirement. Example with {5,
			// 10, 15, 20} and val 8: 100, 80, 53.3 and 40. A requirement of 0 is replaced by 0.1
			// to avoid dividing by zero.
			SetAchievement(
				(AchievementList)((int)head + i), 
				(val >= reqArray[i] ? FullAchievement : FullAchievement * val / (reqArray[i] != 0 ? reqArray[i] : 0.1f)));
		}
	}
	
	private void SetAchievementHelperNoPercentage(int val, AchievementList head, int[] reqArray) 
	{
		for (int i = 0; i < reqArray.Length; ++i) {
			// All-or-nothing tiers. The 0% values are ignored by SetAchievement while the cache is
			// 0.
			SetAchievement(
				(AchievementList)((int)head + i), 
				(val >= reqArray[i] ? FullAchievement : 0f));
		}
	}
	
	private void SetSingleAchievementHelper(int val, AchievementList head, int[] reqArray) 
	{
		for (int i = 0; i < reqArray.Length; ++i) {
			// Only an exact match awards a tier, and only the first match is used.
			if (val == reqArray[i]) {
				SetAchievement(
					(AchievementList)((int)head + i), 
					FullAchievement);
				return;
			}
		}
	}
	
	private void SetSingleRangedAchievementHelper(int val, AchievementList head, int[] reqArray) 
	{
		// Picks the single tier whose half-open range (req[i], req[i+1]] holds val. With {0, 10,
		// 20, 30}, val 15 gives head+1, while val 0 or 35 falls through to the last tier. The
		// array needs at least two entries.
		if (val <= reqArray[1] && val > reqArray[0]) {
			SetAchievement(head, FullAchievement);
			return;
		}
		for (int i = 1; i < reqArray.Length - 1; ++i) {
			if (val <= reqArray[i+1] && val > reqArray[i]) {
				SetAchievement((AchievementList)((int)head + i), FullAchievement);
				return;
			}
		}
		// fail safe
		SetAchievement((AchievementList)((int)head + reqArray.Length - 1), FullAchievement);
	}
	
	public void SetAchievementZeroTouch()
	{
		SetAchievement(AchievementList.MissedTouch, FullAchievement);
	}
	
	public void SetAchievementReactionChain(int explosionLevel)
	{
		if (chainCache < explosionLevel) {
			chainCache = explosionLevel;
			SetAchievementHelper(explosionLevel, AchievementList.ChainReactionCombo_1, reqReactionChain);
		}
	}
	
	public void SetAchievementSingleExplosionChain(int explosionChainLength)
	{
		if (singleChainCache < explosionChainLength) {
			singleChainCache = explosionChainLength;
			SetAchievementHelper(explosionChainLength, AchievementList.SinglyLinkedReactionCombo_1, reqSinglyLinkedReactionChain);
		}
	}
	
	public void SetAchievementChallengeCleared(int level)
	{
		SetAchievementHelper(level, AchievementList.ChallengeLevelClear_1, reqChallengeLevelClear);
	}
	
	public void SetAchievementChallengeExactPopped(int level)
	{
		SetAchievementHelperNoPercentage(level, AchievementList.ChallengePrecision_1, reqChallengeLevelExtra);
	}
	
	public void SetAchievementChallengeAlmostPopped(int level)
	{
		SetAchievementHelperNoPercentage(level, AchievementList.ChallengeEffort_1, reqChallengeLevelExtra);
	}
	
	public void SetAchievementChallengeAllPopped(int level)
	{
		SetAchievementHelperNoPercentage(level, AchievementList.ChallengeTenacity_1, reqChallengeLevelExtra);
	}
	
	public void SetAchievementScoreAttackExtraTouch(int score)
	{
		SetAchievementHelper(score, AchievementList.ScoreAttackExtraTouch_1, reqExtraTouchGain);
	}

	public void SetAchievementScoreAttackExtraTouchAndCheckpoint()
	{
		SetAchievement(AchievementList.ScoreAttackExtraTouchAndCheckpoint, FullAchievement);
	}

	public void SetAchievementScoreAttackConsecutiveExtraTouches(int numConsecutiveTouchesGained)
	{
		SetAchievementHelper(numConsecutiveTouchesGained, AchievementList.ScoreAttackExtraConsecutiveTouches_1, reqConsecutiveTouches);
	}
	
	private int FindCheckpointLevel(int score) 
	{
		// Scans from the highest threshold down and returns how many thresholds the score has
		// reached. A score between entries 2 and 3 returns 3; a score below the first returns 0.
		for (int i = reqScoreAttackCheckpointScore.Length - 1; i >= 0; --i) 
		{
			if (score >= reqScoreAttackCheckpointScore[i]) {
				return i + 1;
			}
		}
		return 0;
	}
	
	public void SetAchievementScoreAttackCheckpointReached(int score) 
	{
		SetAchievementHelper(FindCheckpointLevel(score), AchievementList.ScoreAttackCheckpointReached_1, reqScoreAttackCheckpointReached);
	}
	
	public void SetAchievementScoreAttackCheckpointAlmostReached(int score)
	{
		// Targets the next checkpoint. Level 0 gives 1, which matches ScoreAttackEffort_1, and
		// levels 3 and above match no tier.
		SetSingleAchievementHelper(FindCheckpointLevel(score) + 1, AchievementList.ScoreAttackEffort_1, reqScoreAttackCheckpointExtra);
	}
	
	public void SetAchievementScoreAttackBoardClear(int score) 
	{
		SetAchievementHelperNoPercentage(FindCheckpointLevel(score) + 1, AchievementList.ScoreAttackTenacity_1, reqScoreAttackCheckpointExtra);
	}	
}
