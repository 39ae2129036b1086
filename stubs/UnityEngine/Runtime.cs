// Stand-in for the Unity engine: time, logging, the application and device, player preferences
// (kept in a file under persistentDataPath) and the input state that the host feeds.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }

		public static float deltaTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float realtimeSinceStartup { get; private set; }

		public static int frameCount { get; private set; }

		public static float timeScale { get; set; } = 1f;

		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void BeginFrame(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			// realtimeSinceStartup grows only by the step the host passes in, not by the wall
			// clock as in Unity, so it does not change between BeginFrame calls.
			realtimeSinceStartup += step;
		}

		internal static void EndFrame()
		{
		}
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		static void Write(LogType type, string message, string stackTrace)
		{
			Console.WriteLine((type == LogType.Log ? "" : type + ": ") + message);
			// The console shows where an exception came from, as Unity's does.
			if (type == LogType.Exception)
				Console.WriteLine(stackTrace);
			Application.RaiseLog(message, stackTrace, type);
		}

		public static void Log(object message)
		{
			Write(LogType.Log, message == null ? "Null" : message.ToString(), "");
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message == null ? "Null" : message.ToString(), "");
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message == null ? "Null" : message.ToString(), Environment.StackTrace);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		Arabic = 1,
		Chinese = 6,
		Dutch = 9,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string data;
		static string persistent;

		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
				handler(condition, stackTrace, type);
		}

		/// <summary>The data shipped with the game: the repo's 002_DB/data unless the host sets another.</summary>
		public static string dataPath
		{
			get
			{
				if (data == null)
					data = FindShippedData();
				return data;
			}
			// Unity's dataPath is read-only; this setter lets the host choose the folder, and
			// setting null makes the next read search again.
			set { data = value; }
		}

		static string FindShippedData()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string candidate = Path.Combine(d.FullName, "002_DB", "data");
					if (Directory.Exists(candidate))
						return candidate;
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "data");
		}

		/// <summary>Where the player's files live: a folder the host chooses, by default under the user's home.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (persistent == null)
					persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-client");
				Directory.CreateDirectory(persistent);
				return persistent;
			}
			// Unity's persistentDataPath is read-only, but the host may set this one; the getter
			// creates the folder on every read.
			set { persistent = value; }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		/// <summary>
		/// platform, systemLanguage and internetReachability are fixed values that the host can set
		/// here; Unity reads them from the device.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

		public static bool isEditor
		{
			// isEditor is always false and isPlaying always true here, whatever Unity would
			// report.
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>Set by the host: what the player does on Quit and on LoadLevel.</summary>
		public static Action quitHandler;

		public static Action<string> levelLoader;

		public static void Quit()
		{
			// If no quitHandler is set, Quit does nothing, whereas Unity's Quit closes the player.
			if (quitHandler != null)
				quitHandler();
		}

		public static void LoadLevel(string name)
		{
			// If no levelLoader is set, LoadLevel does nothing; Unity loads the named scene.
			if (levelLoader != null)
				levelLoader(name);
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// width and height are fixed numbers that can be set here, not the real window size that
		/// Unity's read-only properties report.
		/// </summary>
		public static int width { get; set; } = 1136;

		public static int height { get; set; } = 640;

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		static string deviceId;

		/// <summary>A stable id of this machine's player, kept beside its preferences.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (deviceId == null)
				{
					string file = Path.Combine(Application.persistentDataPath, "device-id");
					if (File.Exists(file))
						deviceId = File.ReadAllText(file).Trim();
					else
					{
						// The id is made at random on first use and kept in the device-id file;
						// Unity derives it from the device instead.
						deviceId = Guid.NewGuid().ToString("N");
						File.WriteAllText(file, deviceId);
					}
				}
				return deviceId;
			}
		}

		public static string operatingSystem
		{
			get { return Environment.OSVersion.ToString(); }
		}

		/// <summary>The machine's memory in megabytes, as the runtime sees it.</summary>
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
								values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
						}
					}
				}
				return values;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
					sb.Append(s[i]);
			}
			return sb.ToString();
		}

		/// <summary>Forgets what was read, so that the next call reads the file again (for a host that changes the folder).</summary>
		public static void Reload()
		{
			values = null;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			// Values are stored as untyped text, so a key written by SetInt can also be read by
			// GetFloat or GetString; Unity returns the default for a key of another type.
			return Values.TryGetValue(key, out string s) && int.TryParse(s, out int v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out string s) && float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out string s) ? s : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
			// Every Set or Delete writes the whole file at once, whereas Unity writes on Save or
			// on quit.
			Save();
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
			Save();
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
			Save();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Values)
				lines.Add(Escape(kv.Key) + "\t" + Escape(kv.Value));
			File.WriteAllLines(FilePath, lines);
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }

		public Vector2 position { get; set; }

		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1,
		Alpha2,
		Alpha3,
		Alpha4,
		Alpha5,
		Alpha6,
		Alpha7,
		Alpha8,
		Alpha9,
		A = 97,
		B,
		C,
		D,
		E,
		F,
		G,
		H,
		I,
		J,
		K,
		L,
		M,
		N,
		O,
		P,
		Q,
		R,
		S,
		T,
		U,
		V,
		W,
		X,
		Y,
		Z,
		Delete = 127,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		F1 = 282,
		Mouse0 = 323,
		Mouse1 = 324
	}

	/// <summary>The input state; the host feeds touches, keys and the mouse before each frame.</summary>
	public static class Input
	{
		static readonly List<Touch> current = new List<Touch>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static Touch[] touches
		{
			get { return current.ToArray(); }
		}

		public static int touchCount
		{
			get { return current.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return current[index];
		}

		public static Vector3 mousePosition { get; set; }

		public static Vector2 mouseScrollDelta { get; set; }

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		/// <summary>Host side: the touches and the keys pressed in the coming frame.</summary>
		public static void Feed(IEnumerable<Touch> touchesThisFrame, IEnumerable<KeyCode> keysPressed)
		{
			current.Clear();
			keysDown.Clear();
			if (touchesThisFrame != null)
				current.AddRange(touchesThisFrame);
			if (keysPressed != null)
				keysDown.UnionWith(keysPressed);
		}
	}

	public struct LayerMask
	{
		// The project's layers, in the order its settings give them (the names the game asks for).
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "NGUI", "UI3D", "Tile", "Actor", "SmallViewport", "Overlay", "Tutorial", "Cinematic", "PVPUI", "TeleportUI", "Futile1" };

		public int value;

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(names, layerName);
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}

		public static implicit operator LayerMask(int value)
		{
			return new LayerMask { value = value };
		}
	}
}
