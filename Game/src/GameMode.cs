/// <summary>
/// The three ways to play; GameStateController starts the matching game controller.
/// </summary>
public enum GameMode
{
	Challenge,
	ScoreAttack,
	Blast,
}
