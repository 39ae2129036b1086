// Stand-in for the Unity engine's player loop: calls the MonoBehaviour messages in Unity's order
// (Awake, OnEnable, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, Destroy) and
// steps coroutines and Invoke timers. The host (stubs/UnityPlayer, or a test) calls Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		class Routine
		{
			public MonoBehaviour owner;
			public string methodName;
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object wait;
			public float resumeAt;
			public bool done;
			public Coroutine handle;
			// The frame and the end-of-frame step in which it last yielded: a yield never resumes in the same step.
			public int frame = -1;
			public bool atEndOfFrame;
		}

		class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public float repeat;
		}

		static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
		static readonly List<Behaviour> toStart = new List<Behaviour>();
		static readonly HashSet<Component> awoken = new HashSet<Component>();
		static readonly HashSet<Behaviour> enabledCalled = new HashSet<Behaviour>();
		static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
		static List<Routine> routines = new List<Routine>();
		static List<Timer> timers = new List<Timer>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

		/// <summary>The fixed step of one frame, in seconds of game time.</summary>
		public static float Step = 1f / 30f;

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Frame()
		{
			Time.BeginFrame(Step);
			foreach (Behaviour b in toStart.ToArray())
			{
				if (started.Contains(b) || b.destroyed || !b.isActiveAndEnabled)
					continue;
				toStart.Remove(b);
				started.Add(b);
				object r = Messages.Call(b, "Start");
				if (r is IEnumerator e && b is MonoBehaviour mb)
					StartCoroutine(mb, e, "Start");
			}
			// FixedUpdate runs exactly once per frame, and each frame advances game time by the
			// same Step. In Unity, FixedUpdate runs zero or more times per frame to keep pace with
			// a fixed timestep, and deltaTime follows real time.
			CallAll("FixedUpdate");
			CallAll("Update");
			RunTimers();
			StepRoutines(false);
			Animator.UpdateAll(Time.deltaTime);
			CallAll("LateUpdate");
			Canvas.SendWillRenderCanvases();
			StepRoutines(true);
			RunDestroyQueue(false);
			Time.EndFrame();
		}

		/// <summary>Runs frames until the given seconds of game time have passed.</summary>
		public static void Run(float seconds)
		{
			float end = Time.time + seconds;
			do
			{
				Frame();
			}
			while (Time.time < end - 1e-4f);
		}

		/// <summary>The scene's root objects, for the host.</summary>
		public static GameObject[] Roots()
		{
			return GameObject.SceneObjects().Where(g => g.transform.parent == null).ToArray();
		}

		/// <summary>Sends OnApplicationPause to every live behaviour, as the host does when it goes to the background.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in live.ToArray())
			{
				if (!b.destroyed && b.isActiveAndEnabled)
					Messages.Call(b, "OnApplicationPause", paused);
			}
		}

		/// <summary>Sends OnApplicationQuit, then destroys the scene, as the host does on its way out.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour b in live.ToArray())
			{
				if (!b.destroyed)
					Messages.Call(b, "OnApplicationQuit");
			}
			// The newest first: what the boot objects made goes before them.
			foreach (GameObject go in GameObject.SceneObjects().Where(g => g.transform.parent == null).Reverse().ToArray())
				DestroyNow(go);
			GameObject.ForgetAll();
			live.Clear();
			toStart.Clear();
			awoken.Clear();
			enabledCalled.Clear();
			started.Clear();
			routines.Clear();
			timers.Clear();
			destroyQueue.Clear();
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour b in live.ToArray())
			{
				if (!b.destroyed && started.Contains(b) && b.isActiveAndEnabled && Messages.Has(b.GetType(), message))
					Messages.Call(b, message);
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.isAsset)
				return;
			if (c is MonoBehaviour mb)
				live.Add(mb);
			if (sceneLoading != null)
				sceneLoading.Add(c);
			else if (c.gameObject.activeInHierarchy)
				Wake(c);
		}

		// The components of the scene being loaded, woken once all its objects exist.
		static List<Component> sceneLoading;

		/// <summary>
		/// Loads a scene as Unity does: every object that build makes exists before any of their Awake
		/// (and OnEnable) runs; then they wake in the order they were made.
		/// </summary>
		public static void LoadScene(Action build)
		{
			sceneLoading = new List<Component>();
			List<Component> made = sceneLoading;
			try
			{
				build();
			}
			finally
			{
				sceneLoading = null;
			}
			foreach (Component c in made)
			{
				if (c.gameObject.activeInHierarchy)
					Wake(c);
			}
		}

		static void Wake(Component c)
		{
			if (c.destroyed)
				return;
			if (awoken.Add(c))
				Messages.Call(c, "Awake");
			if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy && enabledCalled.Add(b))
			{
				Messages.Call(b, "OnEnable");
				if (!started.Contains(b) && !toStart.Contains(b))
					toStart.Add(b);
			}
		}

		static void Sleep(Component c)
		{
			if (c is Behaviour b && enabledCalled.Remove(b))
				Messages.Call(b, "OnDisable");
			if (c is MonoBehaviour mb)
				StopAllCoroutines(mb);
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			foreach (Transform t in go.transform.SelfAndDescendants().ToArray())
			{
				if (t != go.transform && !t.gameObject.activeSelf)
					continue;
				if (active && !t.gameObject.activeInHierarchy)
					continue;
				foreach (Component c in t.gameObject.components.ToArray())
				{
					if (active)
						Wake(c);
					else
						Sleep(c);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			if (b.gameObject == null || !b.gameObject.activeInHierarchy)
				return;
			if (value)
				Wake(b);
			else if (enabledCalled.Remove(b))
				Messages.Call(b, "OnDisable");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			Routine r = new Routine { owner = owner, methodName = methodName };
			r.handle = new Coroutine(r);
			r.stack.Push(routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				r.done = true;
				return r.handle;
			}
			routines.Add(r);
			Advance(r);
			return r.handle;
		}

		internal static bool IsDone(object routine)
		{
			return ((Routine)routine).done;
		}

		internal static void StopCoroutine(MonoBehaviour owner, object key)
		{
			foreach (Routine r in routines)
			{
				if (r.owner != owner || r.done)
					continue;
				if ((key is Coroutine c && c.routine == r) || (key is string s && r.methodName == s) || (key is IEnumerator e && r.stack.Contains(e)))
					r.done = true;
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Routine r in routines)
			{
				if (ReferenceEquals(r.owner, owner))
					r.done = true;
			}
		}

		// Moves a routine on until it yields something to wait for.
		static void Advance(Routine r)
		{
			while (!r.done && r.stack.Count > 0)
			{
				IEnumerator top = r.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					r.done = true;
					return;
				}
				if (!more)
				{
					r.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					r.stack.Push(nested);
					continue;
				}
				r.wait = y;
				r.frame = Time.frameCount;
				r.atEndOfFrame = inEndOfFrame;
				if (y is WaitForSeconds w)
					r.resumeAt = Time.time + w.seconds;
				return;
			}
			r.done = true;
		}

		static bool Ready(Routine r, bool endOfFrame)
		{
			object w = r.wait;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= r.resumeAt - 1e-5f;
			if (w is Coroutine c)
				return c.routine == null || ((Routine)c.routine).done;
			if (w is AsyncOperation op)
				return op.isDone;
			// Any other yielded value resumes after the next Update, as null does. In Unity, a
			// WaitForFixedUpdate instead resumes after the physics step.
			return true;
		}

		static bool inEndOfFrame;

		static void StepRoutines(bool endOfFrame)
		{
			inEndOfFrame = endOfFrame;
			foreach (Routine r in routines.ToArray())
			{
				if (r.done)
					continue;
				if (r.frame == Time.frameCount && (!endOfFrame || r.atEndOfFrame))
					continue;
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
				{
					r.done = true;
					continue;
				}
				if (r.wait is WaitForSeconds && r.resumeAt > Time.time + 1e-5f)
					continue;
				if (Ready(r, endOfFrame))
					Advance(r);
			}
			routines = routines.Where(r => !r.done).ToList();
			inEndOfFrame = false;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			timers.Add(new Timer { owner = owner, method = method, due = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			timers.RemoveAll(t => ReferenceEquals(t.owner, owner) && (method == null || t.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return timers.Any(t => ReferenceEquals(t.owner, owner) && t.method == method);
		}

		static void RunTimers()
		{
			foreach (Timer t in timers.ToArray())
			{
				if (t.owner.destroyed)
				{
					timers.Remove(t);
					continue;
				}
				if (Time.time < t.due - 1e-5f || !timers.Contains(t))
					continue;
				if (t.repeat > 0f)
					t.due += t.repeat;
				else
					timers.Remove(t);
				if (t.owner.gameObject.activeInHierarchy)
					Messages.Invoke(t.owner, t.method, null, false);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroyQueue(bool all)
		{
			foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
			{
				if (all || Time.time >= entry.Value - 1e-5f)
				{
					destroyQueue.Remove(entry);
					if (!entry.Key.destroyed)
						DestroyNow(entry.Key);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				Transform[] all = go.transform.SelfAndDescendants().ToArray();
				foreach (Transform t in all)
				{
					foreach (Component c in t.gameObject.components.ToArray())
						Sleep(c);
				}
				foreach (Transform t in all)
				{
					foreach (Component c in t.gameObject.components.ToArray())
						Remove(c);
				}
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				GameObject.SetRoot(go, false);
				foreach (Transform t in all)
					t.gameObject.destroyed = true;
			}
			else if (obj is Component c)
			{
				if (c is Transform)
				{
					DestroyNow(c.gameObject);
					return;
				}
				Sleep(c);
				Remove(c);
				if (c.gameObject != null)
					c.gameObject.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Remove(Component c)
		{
			if (awoken.Remove(c))
				Messages.Call(c, "OnDestroy");
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				live.Remove(mb);
				CancelInvoke(mb, null);
			}
			if (c is Behaviour b)
			{
				toStart.Remove(b);
				started.Remove(b);
				enabledCalled.Remove(b);
			}
		}
	}

	/// <summary>Finds and calls messages by name, as Unity does for MonoBehaviour methods.</summary>
	internal static class Messages
	{
		static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			if (cache.TryGetValue(key, out MethodInfo m))
				return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				m = t.GetMethods(Flags | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && !x.IsGenericMethod && x.GetParameters().Length <= 1)
					.OrderBy(x => x.GetParameters().Length)
					.FirstOrDefault();
			}
			cache[key] = m;
			return m;
		}

		internal static bool Has(Type type, string name)
		{
			return Find(type, name) != null;
		}

		internal static object Call(Component target, string name, object value = null)
		{
			return Invoke(target, name, value, false);
		}

		internal static object Invoke(Component target, string name, object value, bool logMissing)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
			{
				if (logMissing)
					Debug.LogError("Method " + name + " not found on " + target.GetType().Name);
				return null;
			}
			ParameterInfo[] ps = m.GetParameters();
			try
			{
				return m.Invoke(target, ps.Length == 0 ? null : new[] { Arg(value, ps[0].ParameterType) });
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException ?? ex);
				return null;
			}
		}

		static object Arg(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
			try
			{
				return Convert.ChangeType(value, type);
			}
			catch (Exception)
			{
				return value;
			}
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed && Find(c.GetType(), name) != null)
				{
					any = true;
					Invoke(c, name, value, false);
				}
			}
			return any;
		}
	}
}
