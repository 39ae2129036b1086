// Stand-in for the Unity engine: assets. Prefabs are not shipped; the loader builds a blank view from
// the view map (002_DB/data/views.txt, "path Type" a line, "path#child Type" for an inner object) and text assets from files under
// Application.dataPath; art is a blank placeholder object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text ?? ""))
		{
		}

		internal TextAsset(byte[] data)
		{
			this.data = data;
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(data); }
		}

		public byte[] bytes
		{
			get { return data; }
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }

		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>A blank placeholder texture: every pixel is clear.</summary>
		public Color[] GetPixels()
		{
			if (pixels == null)
				pixels = new Color[width * height];
			return (Color[])pixels.Clone();
		}
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];

		public Vector2[] uv { get; set; } = new Vector2[0];

		public int[] triangles { get; set; } = new int[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}
	}

	public class Shader : Object
	{
		public static int globalMaximumLOD { get; set; } = int.MaxValue;
	}

	public class Material : Object
	{
		readonly System.Collections.Generic.Dictionary<string, object> properties = new System.Collections.Generic.Dictionary<string, object>();

		public Color color { get; set; } = Color.white;

		// A property counts once something has set it; a blank placeholder material has none.
		public bool HasProperty(string name)
		{
			return properties.ContainsKey(name);
		}

		public void SetVector(string name, Vector4 value)
		{
			properties[name] = value;
		}

		public void SetColor(string name, Color value)
		{
			properties[name] = value;
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			properties[name + "_ST.offset"] = value;
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			properties[name + "_ST.scale"] = value;
		}

		public Texture mainTexture { get; set; }

		public Shader shader { get; set; }

		/// <summary>The order in which it is drawn; 2000 is the engine's queue for opaque geometry.</summary>
		public int renderQueue { get; set; } = 2000;
	}

	public class AnimationClip : Object
	{
		// The clip's animation events (Unity's AnimationClip.events), as the view map gives them.
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

		public float length { get; set; }
	}

	public static class Resources
	{
		static Dictionary<string, string> views;
		// The "path#child" lines, in file order; a child may have several.
		static readonly List<KeyValuePair<string, string>> parts = new List<KeyValuePair<string, string>>();
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		static Dictionary<string, string> Views
		{
			get
			{
				if (views == null)
				{
					views = new Dictionary<string, string>();
					string file = Path.Combine(Application.dataPath, "views.txt");
					if (File.Exists(file))
					{
						foreach (string raw in File.ReadAllLines(file))
						{
							string line = raw.Trim();
							if (line.Length == 0 || line.StartsWith("#"))
								continue;
							// A part line's value may hold spaces (a label's text): it begins after the child's path.
							int hash = line.IndexOf('#');
							int space = hash > 0 ? line.IndexOf(' ', hash) : line.LastIndexOf(' ');
							if (space <= 0)
								continue;
							string key = line.Substring(0, space).Trim(), value = line.Substring(space + 1).Trim();
							if (key.Contains("#"))
								parts.Add(new KeyValuePair<string, string>(key, value));
							else
								views[key] = value;
						}
					}
				}
				return views;
			}
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type type)
		{
			if (path == null)
				return null;
			string key = type.FullName + ":" + path;
			if (loaded.TryGetValue(key, out Object cached) && cached)
				return cached;
			Object asset = Build(path, type);
			if (asset != null)
			{
				asset.name = Path.GetFileName(path);
				loaded[key] = asset;
			}
			return asset;
		}

		static Object Build(string path, Type type)
		{
			if (Views.TryGetValue(path, out string typeName))
				return BuildView(path, typeName, type);
			if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object))
			{
				foreach (string ext in textExtensions)
				{
					string file = Path.Combine(Application.dataPath, path + ext);
					if (File.Exists(file))
						return new TextAsset(File.ReadAllBytes(file));
				}
				// A path under TextAsset/ names a text asset: with no file there nothing loads, as Unity
				// answers for a missing asset.
				if (type != typeof(Object) || path.StartsWith("TextAsset/", StringComparison.Ordinal))
					return null;
			}
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				return BuildView(path, null, type);
			if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
				return null;
			return (Object)Activator.CreateInstance(type);
		}

		static Object BuildView(string path, string typeName, Type asked)
		{
			GameObject root = new GameObject(Path.GetFileName(path), true);
			if (typeName != null)
			{
				Type t = FindType(typeName);
				if (t == null)
					Debug.LogError("views.txt: no component type " + typeName + " for " + path);
				else
				{
					Component c = root.AddComponent(t);
					FillFields(c, new List<Type>());
				}
			}
			// "path#child/grandchild Type" lines give the view's inner objects their components (a
			// child that a field already made is reused; "." is the root; "GameObject" adds none).
			foreach (KeyValuePair<string, string> part in parts)
			{
				if (part.Key.StartsWith(path + "#", StringComparison.Ordinal))
					BuildPart(root, part.Key.Substring(path.Length + 1), part.Value);
			}
			if (typeof(Component).IsAssignableFrom(asked))
				return root.GetComponent(asked);
			return root;
		}

		static void BuildPart(GameObject root, string childPath, string typeName)
		{
			// "path#child/field[] N": the array or List field of that child's component (public or
			// [SerializeField], or in a [Serializable] panel that the component holds) has N elements, as
			// the scene filled it (one element otherwise).
			if (childPath.EndsWith("[]"))
			{
				int slash = childPath.LastIndexOf('/');
				string field = childPath.Substring(slash + 1, childPath.Length - slash - 3);
				Transform owner = slash < 0 ? root.transform : root.transform.Find(childPath.Substring(0, slash));
				foreach (Component c in owner.GetComponents<Component>())
				{
					foreach (FieldInfo held in Cloner.SerializedFields(c.GetType()))
					{
						object holder = held.Name == field ? c : IsGamePanel(held.FieldType) ? held.GetValue(c) : null;
						FieldInfo f = holder == c ? held : holder == null ? null : Cloner.SerializedFields(holder.GetType()).FirstOrDefault(p => p.Name == field);
						Type element = f == null ? null : ElementType(f.FieldType);
						if (element == null)
							continue;
						// The elements that the field got at first give way to the N.
						if (f.GetValue(holder) is System.Collections.IList first)
						{
							foreach (object item in first)
							{
								Transform made = Cloner.TransformOf(item as Object);
								if (made != null && made.parent == owner)
									Object.DestroyImmediate(made.gameObject);
							}
						}
						object[] items = new object[int.Parse(typeName)];
						for (int i = 0; i < items.Length; i++)
							items[i] = Child(c, field + i, element, new List<Type> { c.GetType() });
						f.SetValue(holder, Collection(f.FieldType, items));
					}
				}
				return;
			}
			// "path#child/field =other/path": the field refers to the object at other/path in the view
			// ("." the view's root; its component of the field's type), as the scene shared one object
			// between two fields; the field may be one of the [Serializable] panels of the child's component.
			// "panel/field =other/path": the field of that one panel of the root's component, where two
			// panels hold fields of one name (their children would share that name).
			if (typeName.StartsWith("="))
			{
				int slash = childPath.LastIndexOf('/');
				string field = childPath.Substring(slash + 1);
				Transform owner = slash < 0 ? root.transform : root.transform.Find(childPath.Substring(0, slash));
				string panel = owner == null ? childPath.Substring(0, slash) : null;
				owner = owner ?? root.transform;
				GameObject other = typeName == "=." ? root : root.transform.Find(typeName.Substring(1)).gameObject;
				BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
				foreach (Component c in owner.GetComponents<Component>())
				{
					List<object> holders = panel == null ? new List<object> { c } : new List<object>();
					foreach (FieldInfo pf in Cloner.SerializedFields(c.GetType()))
					{
						if (IsGamePanel(pf.FieldType) && pf.GetValue(c) != null && (panel == null || pf.Name == panel))
							holders.Add(pf.GetValue(c));
					}
					foreach (object holder in holders)
					{
						FieldInfo f = holder.GetType().GetField(field, any);
						if (f == null || !IsViewType(f.FieldType))
							continue;
						Transform own = panel == null ? owner.Find(field) : Cloner.TransformOf(f.GetValue(holder) as Object);
						if (own != null && own != other.transform)
							Object.DestroyImmediate(own.gameObject);
						Component shared = f.FieldType == typeof(GameObject) ? null : other.GetComponent(f.FieldType);
						if (f.FieldType != typeof(GameObject) && shared == null)
							FillFields(shared = other.AddComponent(f.FieldType), new List<Type>());
						f.SetValue(holder, f.FieldType == typeof(GameObject) ? (object)other : shared);
					}
				}
				return;
			}
			Transform node = root.transform;
			if (childPath != ".")
			{
				foreach (string name in childPath.Split('/'))
				{
					Transform next = node.Find(name);
					if (next == null)
					{
						GameObject go = new GameObject(name, true);
						go.transform.SetParent(node, false);
						next = go.transform;
					}
					node = next;
				}
			}
			if (typeName == "GameObject")
				return;
			// "path#child inactive": the object was saved inactive in the scene.
			if (typeName == "inactive")
			{
				node.gameObject.SetActive(false);
				return;
			}
			// "path#child @x,y,z": the object's local position in the scene.
			if (typeName.StartsWith("@"))
			{
				float[] xyz = Array.ConvertAll(typeName.Substring(1).Split(','), v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture));
				node.localPosition = new Vector3(xyz[0], xyz[1], xyz[2]);
				return;
			}
			// "path#child State>Event": that child's Animator has the state State, playing a clip of no
			// length (it ends at once) that sends the animation event Event to the child's object.
			int arrow = typeName.IndexOf('>');
			if (arrow > 0)
			{
				Animator animator = node.GetComponent<Animator>() ?? node.gameObject.AddComponent<Animator>();
				if (animator.controller == null)
					animator.controller = new RuntimeAnimatorController();
				string state = typeName.Substring(0, arrow);
				AnimationClip clip = animator.controller.Find(state);
				if (clip == null)
				{
					clip = new AnimationClip { name = state };
					animator.controller.clips.Add(clip);
				}
				clip.events.Add(new AnimationEvent { functionName = typeName.Substring(arrow + 1) });
				return;
			}
			// "path#child Field=value": that child's components' field holds the value the scene gave it
			// (a bool, a number, a layer mask as a number, an enum's name or a text); "Field=" leaves an object field empty, as the scene did.
			int equals = typeName.IndexOf('=');
			if (equals > 0)
			{
				string text = typeName.Substring(equals + 1);
				// "path#child layer=NAME": the object's layer.
				if (typeName.StartsWith("layer=", StringComparison.Ordinal))
				{
					node.gameObject.layer = LayerMask.NameToLayer(text);
					return;
				}
				foreach (Component c in node.GetComponents<Component>())
				{
					FieldInfo f = c.GetType().GetField(typeName.Substring(0, equals), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
					if (f == null)
						continue;
					if (text.Length == 0)
					{
						Transform made = node.Find(f.Name);
						if (made != null)
							Object.DestroyImmediate(made.gameObject);
						f.SetValue(c, null);
					}
					else
						f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, text) : f.FieldType == typeof(LayerMask) ? (LayerMask)int.Parse(text) : Convert.ChangeType(text, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
				}
				return;
			}
			// "path#child list:Method": a call to Method of the nearest component that has it, from
			// that child up to the view's root, as the scene put it in that child's event list (e.g.
			// a button's onClick calling its dialog, or the panel it sits in). "list:Method(field)":
			// the call passes the field of that child's component that has it, read at the call (an
			// NGUI EventDelegate parameter, e.g. a slot's number).
			int colon = typeName.IndexOf(':');
			if (colon > 0)
			{
				string method = typeName.Substring(colon + 1);
				int paren = method.IndexOf('(');
				string argument = paren > 0 ? method.Substring(paren + 1, method.Length - paren - 2) : null;
				method = paren > 0 ? method.Substring(0, paren) : method;
				Component holder = argument == null ? null : Array.Find(node.GetComponents<Component>(), c => c.GetType().GetField(argument) != null);
				Component target = null;
				for (Transform up = node; target == null && up != null; up = up.parent)
					target = Array.Find(up.GetComponents<Component>(), c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.Name == method));
				foreach (Component c in node.GetComponents<Component>())
				{
					FieldInfo list = c.GetType().GetField(typeName.Substring(0, colon));
					if (list != null && target != null)
					{
						System.Collections.IList calls = (System.Collections.IList)list.GetValue(c);
						object call = Activator.CreateInstance(list.FieldType.GetGenericArguments()[0], target, method);
						if (holder != null)
							((EventDelegate)call).mParameters = new[] { new EventDelegate.Parameter(holder, argument) };
						calls.Add(call);
					}
				}
				return;
			}
			Type t = FindType(typeName);
			if (t == null)
			{
				Debug.LogError("views.txt: no component type " + typeName + " for " + childPath);
				return;
			}
			if (node.gameObject.GetComponent(t) == null)
			{
				// A kind derived from the one that a field's element was made as (the scene held the
				// derived one in a base-typed array): it takes the base component's place in the field.
				Component held = Array.Find(node.GetComponents<Component>(), h => h.GetType().IsAssignableFrom(t) && h.GetType().Assembly == t.Assembly);
				Component made = node.gameObject.AddComponent(t);
				FillFields(made, new List<Type>());
				if (held != null)
				{
					Replace(node.parent, held, made);
					Object.DestroyImmediate(held);
				}
			}
		}

		static void Replace(Transform owner, Component held, Component made)
		{
			foreach (Component c in owner.GetComponents<Component>())
			{
				List<object> holders = new List<object> { c };
				foreach (FieldInfo pf in Cloner.SerializedFields(c.GetType()))
				{
					if (IsGamePanel(pf.FieldType) && pf.GetValue(c) != null)
						holders.Add(pf.GetValue(c));
				}
				foreach (object holder in holders)
				{
					foreach (FieldInfo f in Cloner.SerializedFields(holder.GetType()))
					{
						if (f.GetValue(holder) == (object)held)
							f.SetValue(holder, made);
						else if (ElementType(f.FieldType) != null && f.GetValue(holder) is System.Collections.IList list)
						{
							for (int i = 0; i < list.Count; i++)
							{
								if (list[i] == (object)held)
									list[i] = made;
							}
						}
					}
				}
			}
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null)
					return t;
			}
			return null;
		}

		// Each serialized field of a Component or GameObject type (or an array or List of them) gets a child
		// of its own, named after the field; the game's own components are filled the same way below them,
		// at any depth, except a type inside itself (the chain holds the types being filled above).
		static void FillFields(Component c, List<Type> chain)
		{
			chain.Add(c.GetType());
			foreach (FieldInfo f in Cloner.SerializedFields(c.GetType()))
			{
				Type ft = f.FieldType;
				Type element = ElementType(ft);
				if (element != null)
				{
					f.SetValue(c, Collection(ft, new[] { Child(c, f.Name, element, chain) }));
				}
				else if (IsViewType(ft) && f.GetValue(c) == null)
				{
					f.SetValue(c, Child(c, f.Name, ft, chain));
				}
				else if (ft == typeof(AnimationCurve) && f.GetValue(c) == null)
				{
					// The scene serializes a curve field as a curve, never as nothing.
					f.SetValue(c, new AnimationCurve());
				}
				else if (ft == typeof(TextAsset) && f.GetValue(c) == null)
				{
					// A text asset that the scene gave the field: the file TextAsset/<field> under the data folder.
					f.SetValue(c, Load<TextAsset>("TextAsset/" + f.Name));
				}
				else if (IsGamePanel(ft) && !chain.Contains(ft))
				{
					object panel = f.GetValue(c) ?? Activator.CreateInstance(ft, true);
					chain.Add(ft);
					FillPanel(panel, c, chain);
					chain.RemoveAt(chain.Count - 1);
					f.SetValue(c, panel);
				}
			}
			chain.RemoveAt(chain.Count - 1);
		}

		// A [Serializable] class of the game's own (e.g. a dialog's Panel of buttons and labels) is
		// serialized inline: its view fields get children of the component's object, named after them.
		static void FillPanel(object panel, Component owner, List<Type> chain)
		{
			foreach (FieldInfo f in Cloner.SerializedFields(panel.GetType()))
			{
				Type ft = f.FieldType;
				Type element = ElementType(ft);
				if (IsViewType(ft) && f.GetValue(panel) == null)
					f.SetValue(panel, Child(owner, f.Name, ft, chain));
				else if (element != null)
				{
					// An array the panel sized itself keeps its length; each empty element gets a child
					// named after the field and its index (one element when there is none).
					System.Collections.IList given = f.GetValue(panel) as System.Collections.IList;
					object[] items = new object[given == null || given.Count == 0 ? 1 : given.Count];
					for (int i = 0; i < items.Length; i++)
						items[i] = i < (given == null ? 0 : given.Count) && given[i] != null ? given[i] : Child(owner, f.Name + i, element, chain);
					f.SetValue(panel, Collection(ft, items));
				}
			}
		}

		// The element type of an array or List<T> of view objects; null for any other type.
		static Type ElementType(Type t)
		{
			Type element = t.IsArray ? t.GetElementType()
				: t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			return element != null && IsViewType(element) ? element : null;
		}

		// An array or List<T> of the field's type holding the items.
		static object Collection(Type t, object[] items)
		{
			System.Collections.IList result = t.IsArray ? Array.CreateInstance(t.GetElementType(), items.Length) : (System.Collections.IList)Activator.CreateInstance(t);
			for (int i = 0; i < items.Length; i++)
			{
				if (t.IsArray)
					result[i] = items[i];
				else
					result.Add(items[i]);
			}
			return result;
		}

		static bool IsGamePanel(Type t)
		{
			return t.IsClass && t.Assembly != typeof(Object).Assembly && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		static bool IsViewType(Type t)
		{
			return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component));
		}

		static object Child(Component parent, string name, Type type, List<Type> chain)
		{
			GameObject go = new GameObject(name, true);
			go.transform.SetParent(parent.transform, false);
			if (type == typeof(GameObject))
				return go;
			if (type == typeof(Transform))
				return go.transform;
			Component c = go.AddComponent(type);
			if (type.Assembly != typeof(Object).Assembly && !chain.Contains(type))
				FillFields(c, chain);
			return c;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}

	public class AssetBundle : Object
	{
		public static AssetBundle CreateFromFile(string path)
		{
			return File.Exists(path) ? new AssetBundle { name = Path.GetFileNameWithoutExtension(path) } : null;
		}

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			return new AssetBundleCreateRequest { assetBundle = binary == null ? null : new AssetBundle() };
		}

		/// <summary>A bundle's assets are the views and text assets the loader builds by name.</summary>
		public Object LoadAsset(string assetName, Type type)
		{
			return Resources.Load(assetName, type);
		}

		public AssetBundleRequest LoadAssetAsync(string assetName, Type type)
		{
			return new AssetBundleRequest { asset = LoadAsset(assetName, type) };
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			destroyed = true;
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
