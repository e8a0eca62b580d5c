/*
 * Main menu: Start spawns seven buttons at their placeholder transforms, each wrapped so the
 * screen plays its exit animation before the action runs. Most actions change MenuController state
 * or start a game, then record the press in Analytics; the QUIT button and Escape/Menu quit.
 */
using UnityEngine;

[AddComponentMenu("UI/Main Menu Screen")]
public class MainMenuScreen : MenuScreen {
	
	public Transform challengeGameTransform;
	public Transform scoreAttackGameTransform;
	public Transform highScoresTransform;
	public Transform instructionsTransform;
	public Transform creditsTransform;
	public Transform exitButtonTransform;
	public Transform volumeButtonTransform;
	
	protected override void Start () {
		SpawnLayout();
	}
	
	/// <summary>
	/// Options, the two game modes and instructions; SpawnLayout adds credits, high scores and
	/// quit.
	/// </summary>
	void SpawnLayoutCommon()
	{
		SpawnButtonAtWithTextAndDelegate(volumeButtonTransform, "OPTIONS_SELECT", delegate() {
			MenuController.Instance.CurrentState = MenuController.State.Volume;
			Analytics.StatRecordMainMenuButtonPress("Options");
		});
		
		SpawnButtonAtWithTextAndDelegate(challengeGameTransform, "CHALLENGE_MODE_SELECT", delegate() {
			// The analytics call runs after the exit animation and after OnStartGame returns.
			GameStateController.Instance.OnStartGame(GameMode.Challenge);
			Analytics.StatRecordMainMenuButtonPress("Challenge");
		});
		
		SpawnButtonAtWithTextAndDelegate(scoreAttackGameTransform, "SCORE_ATTACK_MODE_SELECT", delegate() {
			GameStateController.Instance.OnStartGame(GameMode.ScoreAttack);
			Analytics.StatRecordMainMenuButtonPress("Score Attack");
		});
		
		SpawnButtonAtWithTextAndDelegate(instructionsTransform, "INSTRUCTIONS", delegate() {
			MenuController.Instance.CurrentState = MenuController.State.Instructions;
			Analytics.StatRecordMainMenuButtonPress("Instructions");
		});
		
	}
	
	void SpawnLayout()
	{
		SpawnLayoutCommon();
		
		SpawnButtonAtWithTextAndDelegate(creditsTransform, "CREDITS", delegate() {
			MenuController.Instance.CurrentState = MenuController.State.Credits;
			Analytics.StatRecordMainMenuButtonPress("Credits");
		});
		
		SpawnButtonAtWithTextAndDelegate(highScoresTransform, "HIGH_SCORES", delegate() {
			MenuController.Instance.CurrentState = MenuController.State.HighScores;
			Analytics.StatRecordMainMenuButtonPress("High Scores");
		});
		
		SpawnButtonAtWithTextAndDelegate(exitButtonTransform, "QUIT", delegate() {
			Application.Quit();
		});
		
		// Hardware keys also pass through Exit in MenuScreen.Update, so quitting waits for the
		// exit animation.
		AddHardwareCallback(
			delegate() {
				Application.Quit();
			},
            KeyCode.Escape, KeyCode.Menu);
	}
}
