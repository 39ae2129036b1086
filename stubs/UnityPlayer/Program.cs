// The start: stands in for the Unity player that hosted the game. It does the engine host's part and no
// more: takes the server from --server URL into the ServerURL preference, builds the boot scene's
// objects, runs the player loop at a fixed step in real time, and reads commands from standard input,
// one a line:
//   frames N            run N frames
//   wait S              run frames for S seconds of game time
//   show                print the active UI (labels, sprites, inputs, toggles, sliders, buttons)
//   tap PATH            a touch on that object, down for a frame and lifted (NGUI's OnPress/OnClick)
//   type PATH TEXT      set that UIInput's value and submit it
//   send PATH METHOD [ARG]   Unity's SendMessage
//   touch X Y           a touch at that screen position (pixels from the bottom left), down for a frame
//   key NAME            a key pressed for a frame (KeyCode's name: escape is the phone's back key)
//   quit
// A path segment NAME[N] is the Nth (from 1) of the active objects of that name under one parent.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
	public static class Program
	{
		// The boot scene: each object's name (also its path in the view map, which gives its root
		// component), then the other components the scene gave it; in the order in which they wake (the
		// project's script execution order: GameEngine's Awake reads UIManager.inst, which UIManager's sets).
		static readonly string[][] BootScene =
		{
			new[] { "UIManager" },
			new[] { "GameEngine", "RequestManager" },
			new[] { "BundleManager" },
			new[] { "AudioManager" },
			new[] { "TutorialManager" },
			new[] { "LinkerHub" },
			new[] { "BuilderFactory" },
			new[] { "ToastManager" },
		};

		public static int Main(string[] args)
		{
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--server")
					PlayerPrefs.SetString("ServerURL", args[i + 1]);
			}
			// The player stands in for the phone's: the platform reads Android, where the game counts the
			// back key (Escape).
			Application.platform = RuntimePlatform.Android;
			// The player loads the game's scripts before the boot scene, as Unity loads its script assembly.
			System.Reflection.Assembly.Load("Game");
			Application.quitHandler = () => quitting = true;
			Application.levelLoader = name => reload = true;
			LoadBootScene();
			BlockingCollection<string> commands = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null)
					commands.Add(line);
				commands.Add("quit");
			});
			reader.IsBackground = true;
			reader.Start();
			while (!quitting)
			{
				if (commands.TryTake(out string command))
					Execute(command.Trim());
				else
					Frames(1);
			}
			PlayerLoop.Quit();
			return 0;
		}

		// What the host feeds Input in the coming frames, one entry a frame.
		static readonly Queue<KeyValuePair<Touch[], KeyCode[]>> input = new Queue<KeyValuePair<Touch[], KeyCode[]>>();
		static bool quitting;
		static bool reload;
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double nextFrame;

		public static void LoadBootScene()
		{
			PlayerLoop.LoadScene(BuildBootScene);
		}

		static void BuildBootScene()
		{
			foreach (string[] entry in BootScene)
			{
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(entry[0], typeof(GameObject)));
				go.name = entry[0];
				for (int i = 1; i < entry.Length; i++)
				{
					System.Type type = System.Type.GetType(entry[i] + ", Game");
					if (type == null)
						UnityEngine.Debug.LogError("boot scene: no component type " + entry[i] + " in the build");
					else
						go.AddComponent(type);
				}
			}
		}

		// Frames at the fixed step, paced to real time so that the network and the game's clock agree.
		static void Frames(int count)
		{
			for (int i = 0; i < count && !quitting; i++)
			{
				double wait = nextFrame - clock.Elapsed.TotalSeconds;
				if (wait > 0)
					Thread.Sleep(TimeSpan.FromSeconds(wait));
				nextFrame = Math.Max(nextFrame, clock.Elapsed.TotalSeconds - PlayerLoop.Step) + PlayerLoop.Step;
				if (input.Count > 0)
				{
					KeyValuePair<Touch[], KeyCode[]> fed = input.Dequeue();
					Input.Feed(fed.Key, fed.Value);
				}
				else
					Input.Feed(null, null);
				PlayerLoop.Frame();
				if (reload)
				{
					reload = false;
					PlayerLoop.Quit();
					LoadBootScene();
				}
			}
		}

		static void Execute(string command)
		{
			string[] parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				return;
			switch (parts[0])
			{
				case "frames":
					Frames(parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 1);
					break;
				case "wait":
					float seconds = parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f;
					Frames(Math.Max(1, (int)Math.Ceiling(seconds / PlayerLoop.Step)));
					break;
				case "show":
					foreach (GameObject root in PlayerLoop.Roots())
						Show(root.transform, "");
					break;
				case "tap":
					Tap(command.Substring(4).Trim());
					break;
				case "type":
					Type(parts);
					break;
				case "send":
					Send(command.Substring(5).Trim());
					break;
				case "touch":
					string[] xy = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (xy.Length < 3)
						Console.WriteLine("touch X Y");
					else
						Touch(new Vector2(float.Parse(xy[1], CultureInfo.InvariantCulture), float.Parse(xy[2], CultureInfo.InvariantCulture)));
					break;
				case "key":
					KeyCode key;
					if (parts.Length > 1 && Enum.TryParse(parts[1], true, out key))
					{
						input.Enqueue(new KeyValuePair<Touch[], KeyCode[]>(null, new[] { key }));
						Frames(1);
					}
					else
						Console.WriteLine("no such key");
					break;
				case "quit":
					quitting = true;
					break;
				default:
					Console.WriteLine("unknown command: " + parts[0]);
					break;
			}
		}

		static GameObject Find(string path)
		{
			GameObject go = Locate(path);
			if (go == null)
				Console.WriteLine("no active object at " + path);
			return go;
		}

		// The first active object at the path, passing over a hidden object of the same name (a dialog left
		// in the stack beneath), where a segment NAME[N] is the Nth (from 1) of the active objects of that
		// name under one parent (list rows are clones of one template).
		static GameObject Locate(string path)
		{
			List<Transform> first = new List<Transform>();
			foreach (GameObject root in PlayerLoop.Roots())
			{
				if (path.StartsWith("/"))
					first.Add(root.transform);
				else
					first.AddRange(root.GetComponentsInChildren<Transform>(true));
			}
			return Descend(first, path.TrimStart('/').Split('/'), 0);
		}

		static GameObject Descend(IEnumerable<Transform> candidates, string[] names, int index)
		{
			string name = names[index];
			int nth = 0;
			int open = name.LastIndexOf('[');
			if (open > 0 && name.EndsWith("]") && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out nth))
				name = name.Substring(0, open);
			int seen = 0;
			foreach (Transform t in candidates)
			{
				if (t.name != name || !t.gameObject.activeInHierarchy || (nth > 0 && ++seen != nth))
					continue;
				if (index == names.Length - 1)
					return t.gameObject;
				List<Transform> children = new List<Transform>();
				for (int i = 0; i < t.childCount; i++)
					children.Add(t.GetChild(i));
				GameObject found = Descend(children, names, index + 1);
				if (found != null)
					return found;
			}
			return null;
		}

		static void Tap(string path)
		{
			GameObject go = Find(path);
			Vector2 position;
			if (go == null)
				return;
			if (UICamera.Hold(0, go, out position))
				Touch(position);
			else
				Console.WriteLine("the touch did not reach " + path);
		}

		// Finger 0 touches down at the position for a frame, then lifts.
		static void Touch(Vector2 position)
		{
			input.Enqueue(new KeyValuePair<Touch[], KeyCode[]>(new[] { new Touch { fingerId = 0, position = position, phase = TouchPhase.Began } }, null));
			input.Enqueue(new KeyValuePair<Touch[], KeyCode[]>(new[] { new Touch { fingerId = 0, position = position, phase = TouchPhase.Ended } }, null));
			Frames(2);
		}

		static void Type(string[] parts)
		{
			GameObject go = parts.Length > 1 ? Find(parts[1]) : null;
			UIInput input = go == null ? null : go.GetComponent<UIInput>();
			if (input == null)
			{
				Console.WriteLine("no UIInput there");
				return;
			}
			input.value = parts.Length > 2 ? parts[2] : "";
			input.Submit();
		}

		// send PATH METHOD [ARG]: the path is everything before the last one or two words.
		static void Send(string rest)
		{
			string[] words = rest.Split(' ');
			for (int argCount = 1; argCount >= 0; argCount--)
			{
				int methodIndex = words.Length - 1 - argCount;
				if (methodIndex < 1)
					continue;
				string path = string.Join(" ", words, 0, methodIndex);
				GameObject go = Locate(path);
				if (go == null)
					continue;
				if (argCount == 0)
					go.SendMessage(words[methodIndex]);
				else
					go.SendMessage(words[methodIndex], words[methodIndex + 1]);
				return;
			}
			Console.WriteLine("no active object for " + rest);
		}

		static void Show(Transform t, string parent)
		{
			GameObject go = t.gameObject;
			if (!go.activeSelf || (go.hideFlags & HideFlags.HideInHierarchy) != 0)
				return;
			string path = parent.Length == 0 ? go.name : parent + "/" + go.name;
			StringBuilder line = new StringBuilder(path);
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.enabled)
				line.Append("  \"").Append(label.text).Append('"');
			UISprite sprite = go.GetComponent<UISprite>();
			if (sprite != null && sprite.enabled)
				line.Append("  sprite:").Append(sprite.spriteName);
			UIInput input = go.GetComponent<UIInput>();
			if (input != null)
				line.Append("  input:\"").Append(input.value).Append('"');
			UIToggle toggle = go.GetComponent<UIToggle>();
			if (toggle != null)
				line.Append("  toggle:").Append(toggle.value ? "on" : "off");
			UIProgressBar bar = go.GetComponent<UIProgressBar>();
			if (bar != null)
				line.Append("  value:").Append(bar.value.ToString("0.##", CultureInfo.InvariantCulture));
			UIButton button = go.GetComponent<UIButton>();
			if (button != null)
				line.Append(button.isEnabled ? "  [button]" : "  [button off]");
			Console.WriteLine(line.ToString());
			for (int i = 0; i < t.childCount; i++)
				Show(t.GetChild(i), path);
		}
	}
}
