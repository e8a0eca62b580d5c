// The example's commands (tap, key, wait) given as input to the engine stand-in, and the screen printed after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
	public static void Run(string line)
	{
		line = line.Trim();
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		float x, y;
		switch (words[0])
		{
		case "tap":
			if (words.Length == 3 && Number(words[1], out x) && Number(words[2], out y))
			{
				Host.Tap(new Vector2(x, y));
			}
			else
			{
				Tap(line.Substring(3).Trim());
			}
			break;
		case "key":
			KeyCode key;
			if (words.Length == 2 && Enum.TryParse(words[1], true, out key))
			{
				Host.Key(key);
				Host.Run(0.1f);
			}
			else
			{
				Console.WriteLine("no such key: " + line);
			}
			break;
		case "wait":
			if (words.Length == 2 && Number(words[1], out x))
			{
				Host.Run(x);
			}
			break;
		default:
			Console.WriteLine("commands: tap <label> | tap <x> <y> | key <KeyCode> | wait <seconds> | quit");
			break;
		}
	}

	static bool Number(string text, out float value)
	{
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	// Presses and releases on the newest live button that shows this label or carries it as its key.
	public static void Tap(string label)
	{
		HitCollider found = null;
		foreach (HitCollider hc in Tappables())
		{
			string shown = LabelOf(hc);
			if (shown == label || hc.name == "Button (" + label + ")" || (found == null && string.Equals(shown, label, StringComparison.OrdinalIgnoreCase)))
			{
				found = hc;
			}
		}
		if (found == null)
		{
			Console.WriteLine("no button: " + label);
			return;
		}
		Host.Tap(ScreenPoint(found));
	}

	// Live, active buttons within the screen.
	static IEnumerable<HitCollider> Tappables()
	{
		foreach (HitCollider hc in Host.All<HitCollider>())
		{
			Vector2 p = ScreenPoint(hc);
			if (Shown(hc.transform) && p.x >= 0 && p.y >= 0 && p.x <= UnityEngine.Screen.width && p.y <= UnityEngine.Screen.height)
			{
				yield return hc;
			}
		}
	}

	static bool Shown(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			if (!t.gameObject.activeSelf)
			{
				return false;
			}
		}
		return true;
	}

	static Text LabelText(HitCollider hc)
	{
		Button button = hc.GetComponent<Button>();
		if (button != null)
		{
			return button.spriteText;
		}
		ToggleButton toggle = hc.GetComponent<ToggleButton>();
		return toggle != null ? toggle.spriteText : hc.GetComponent<Text>();
	}

	static string LabelOf(HitCollider hc)
	{
		Text text = LabelText(hc);
		return text != null ? text.text : hc.name;
	}

	static Vector2 ScreenPoint(HitCollider hc)
	{
		Vector3 p = HitColliderManager.Instance.uiCamera.WorldToScreenPoint(hc.transform.position);
		return new Vector2(Mathf.Round(p.x), Mathf.Round(p.y));
	}

	// The screen: live texts, buttons with their labels and screen points, idle blobs' screen points, what OnGUI drew.
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder();
		HashSet<Text> labels = new HashSet<Text>();
		List<string> buttons = new List<string>();
		foreach (HitCollider hc in Host.All<HitCollider>())
		{
			labels.Add(LabelText(hc));
		}
		foreach (HitCollider hc in Tappables())
		{
			string check = "";
			if (hc.GetComponent<ToggleButton>() != null)
			{
				foreach (Transform c in hc.transform)
				{
					if (c.name == "Checkmark")
					{
						check = c.gameObject.activeSelf ? " [x]" : " [ ]";
					}
				}
			}
			Vector2 p = ScreenPoint(hc);
			buttons.Add("  [" + LabelOf(hc) + "]" + check + " at " + p.x + " " + p.y);
		}
		sb.AppendLine("texts:");
		foreach (Text t in Host.All<Text>())
		{
			if (!string.IsNullOrEmpty(t.text) && !labels.Contains(t) && Shown(t.transform))
			{
				sb.AppendLine("  " + t.text.Replace("\n", " | "));
			}
		}
		foreach (TextMesh t in Host.All<TextMesh>())
		{
			if (!string.IsNullOrEmpty(t.text) && Shown(t.transform))
			{
				sb.AppendLine("  " + t.text.Replace("\n", " | "));
			}
		}
		sb.AppendLine("buttons:");
		foreach (string b in buttons)
		{
			sb.AppendLine(b);
		}
		List<string> blobs = new List<string>();
		foreach (Blob blob in Host.All<Blob>())
		{
			if (blob.Alive && blob.renderableTransform != null && blob.renderableTransform.GetComponent<BlobSpriteBehaviourIdle>() != null)
			{
				Vector3 p = Camera.main.WorldToScreenPoint(blob.transform.position);
				blobs.Add(Mathf.Round(p.x) + " " + Mathf.Round(p.y));
			}
		}
		sb.AppendLine("blobs: " + blobs.Count + (blobs.Count > 0 ? "  " + string.Join(", ", blobs) : ""));
		if (Host.GuiDrawn.Count > 0)
		{
			sb.AppendLine("gui: " + string.Join(" | ", Host.GuiDrawn));
		}
		return sb.ToString();
	}
}
