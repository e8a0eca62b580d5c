// Stand-in for Unity's immediate-mode GUI: records what OnGUI draws and lets the host press a button by its label; written for this project; no engine code.
namespace UnityEngine
{
	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle();
	}

	public class GUIStyle
	{
		public string name = "";

		/// <summary>
		/// This stub makes a new style that holds only the name, while Unity's conversion looks the
		/// name up in the current skin.
		/// </summary>
		public static implicit operator GUIStyle(string name)
		{
			return new GUIStyle { name = name };
		}
	}

	public class GUIContent
	{
		public string text;

		public GUIContent(string text)
		{
			this.text = text;
		}
	}

	public sealed class GUILayoutOption
	{
	}

	public static class GUI
	{
		public static bool enabled = true;
		/// <summary>
		/// This is null until something assigns it, while Unity's GUI.skin gives the built-in skin
		/// when none is set.
		/// </summary>
		public static GUISkin skin;

		internal static void Drawn(string text)
		{
			if (Engine.guiCurrent != null) Engine.guiCurrent.Add(text);
		}

		// True on the frame the host presses this label, if enabled; a disabled button is drawn as "label (disabled)".
		internal static bool Pressed(string text)
		{
			Drawn(enabled ? text : text + " (disabled)");
			if (!enabled || Engine.guiPress == null || Engine.guiPressed || text != Engine.guiPress) return false;
			Engine.guiPressed = true;
			return true;
		}

		public static void Label(Rect position, string text) { Drawn(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Drawn(text); }
		public static void Box(Rect position, string text) { Drawn(text); }
		public static bool Button(Rect position, string text) { return Pressed(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Pressed(text); }
		/// <summary>
		/// No slider is shown or dragged here, so the value comes back as passed, while in Unity
		/// the user can change it.
		/// </summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Drawn(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Drawn(text); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Drawn(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Pressed(text); }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }
	}

	public static class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
		}
	}
}
