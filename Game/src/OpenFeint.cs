/*
 * Forwards leaderboard scores and dashboard requests from game code to natively linked bridge
 * functions, each through Util.TryExternalCall.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public enum Leaderboard
{
	ScoreAttack
}

public class OpenFeint
{
	public static readonly OpenFeint Instance = new OpenFeint();
	
	public void SubmitHighScoreToLeaderboard(int score, Leaderboard leaderboard)
	{
		// The enum is passed as its integer value, so ScoreAttack, the first member, arrives as 0.
		Util.TryExternalCall<int, int>(OFBridge_SubmitHighScoreToLeaderboard, score, (int) leaderboard);
	}
		[DllImport ("__Internal")]
		private static extern void OFBridge_SubmitHighScoreToLeaderboard(int score, int leaderboardId);
	
	public void OpenDashboard()
	{
		Util.TryExternalCall(OFBridge_OpenDashboard);
	}
		[DllImport ("__Internal")]
		private static extern void OFBridge_OpenDashboard();
	
	
	public void SetDashboardOrientation()
	{
		// Sends the current screen orientation to the bridge as an integer.
		Util.TryExternalCall<int>(OFBridge_SetDashboardOrientation, (int) iPhoneSettings.screenOrientation);
	}
		[DllImport ("__Internal")]
		private static extern void OFBridge_SetDashboardOrientation(int orientation);
}
