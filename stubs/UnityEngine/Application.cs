// Stand-in for Unity's Application, Debug, PlayerPrefs, Resources, Time and Screen, written for this project; no engine code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer
	}

	public enum iPhoneScreenOrientation
	{
		Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight
	}

	public static class iPhoneSettings
	{
		public static iPhoneScreenOrientation screenOrientation
		{
			// Always LandscapeLeft here, whatever the device, where Unity reports the current
			// orientation.
			get { return iPhoneScreenOrientation.LandscapeLeft; }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone;
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static int loadedLevel;

		public static RuntimePlatform platform
		{
			// Fixed to LinuxPlayer, so code that branches on the platform always takes that path;
			// Unity reports the platform actually running.
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		// The host builds scene n at the end of this frame.
		public static AsyncOperation LoadLevelAsync(int index)
		{
			Engine.pendingLevel = index;
			Engine.pendingOp = new AsyncOperation();
			return Engine.pendingOp;
		}

		public static void Quit()
		{
			PlayerPrefs.Save();
			Engine.quitRequested = true;
		}

		// The browser is a host too: the address goes to the log.
		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL: " + url);
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild
		{
			// Always false, unlike Unity, which gives true in the Editor and in development
			// builds.
			get { return false; }
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		/// <summary>
		/// The context object is dropped here; Unity uses it to highlight that object in the Editor
		/// when the message is selected.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("LogWarning: " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Out.WriteLine("LogError: " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.Out.WriteLine("LogException: " + exception); }
		/// <summary>
		/// Both overloads draw nothing; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	// Kept in memory and written to Host.PlayerPrefsPath by Save, one "type<TAB>key<TAB>value" a line.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		internal static void Load()
		{
			values = new Dictionary<string, object>();
			if (Host.PlayerPrefsPath == null || !File.Exists(Host.PlayerPrefsPath)) return;
			foreach (string line in File.ReadAllLines(Host.PlayerPrefsPath))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), v = Unescape(p[2]);
				if (p[0] == "i") values[key] = int.Parse(v, CultureInfo.InvariantCulture);
				else if (p[0] == "f") values[key] = float.Parse(v, CultureInfo.InvariantCulture);
				else values[key] = v;
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) Load();
				return values;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				b.Append(c);
			}
			return b.ToString();
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }

		// Clearing reaches the file at once.
		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			if (Host.PlayerPrefsPath == null) return;
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(Host.PlayerPrefsPath, b.ToString());
		}
	}

	public class TextAsset : Object
	{
		public string text;

		public byte[] bytes
		{
			get { return Encoding.UTF8.GetBytes(text); }
		}
	}

	// Loads text files from Host.ResourcesPath as TextAssets.
	public static class Resources
	{
		public static Object Load(string path)
		{
			foreach (string ext in new string[] { ".txt", ".json", ".bytes", ".xml", "" })
			{
				string file = Path.Combine(Host.ResourcesPath, path + ext);
				if (File.Exists(file)) return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
			}
			return null;
		}
	}

	public static class Time
	{
		public static float deltaTime
		{
			get { return Engine.dt; }
		}

		public static float time
		{
			get { return (float)Engine.time; }
		}

		public static int frameCount
		{
			get { return Engine.frame; }
		}
	}

	public static class Screen
	{
		public static int width
		{
			// Fixed at 1024 by 768, where Unity gives the current window or screen size in pixels.
			get { return 1024; }
		}

		public static int height
		{
			get { return 768; }
		}
	}
}
