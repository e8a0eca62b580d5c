// Stand-in for Unity's UI Text: a label that keeps its text, written for this project; no engine code.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize = 14;
	}
}
