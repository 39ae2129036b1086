// Stand-in for the Unity engine: the built-in components that the game names. Nothing is drawn, played
// or simulated; each keeps the state that the game sets and reads back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 1f;

		public float depth { get; set; }

		public int cullingMask { get; set; } = -1;

		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		// Orthographic projection: a screen point maps onto the camera's view plane, centred on it.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unit = Screen.height == 0 ? 0f : orthographicSize * 2f / Screen.height;
			Vector3 local = new Vector3((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit, position.z);
			return transform.TransformPoint(new Vector3(local.x / transform.lossyScale.x, local.y / transform.lossyScale.y, local.z / transform.lossyScale.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Vector3.Scale(transform.InverseTransformPoint(position), transform.lossyScale);
			float unit = Screen.height == 0 ? 1f : orthographicSize * 2f / Screen.height;
			return new Vector3(local.x / unit + Screen.width / 2f, local.y / unit + Screen.height / 2f, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			return ScreenPointToRay(new Vector3(position.x * Screen.width, position.y * Screen.height, 0f));
		}

		// Viewport points run from (0, 0) at the bottom left to (1, 1) at the top right of the screen.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 screen = WorldToScreenPoint(position);
			return new Vector3(Screen.width == 0 ? 0f : screen.x / Screen.width, Screen.height == 0 ? 0f : screen.y / Screen.height, screen.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
		}
	}

	public class Canvas : Behaviour
	{
		public delegate void WillRenderCanvases();

		/// <summary>Raised once a frame, after LateUpdate, where Unity gets ready to draw.</summary>
		public static event WillRenderCanvases willRenderCanvases;

		internal static void SendWillRenderCanvases()
		{
			if (willRenderCanvases != null)
				willRenderCanvases();
		}
	}

	public class Renderer : Component
	{
		Material own;

		public bool enabled { get; set; } = true;

		/// <summary>World bounds of what it draws: nothing is drawn, so a point at the object's position.</summary>
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Material sharedMaterial { get; set; }

		public Material material
		{
			get
			{
				if (own == null)
				{
					own = new Material();
					if (sharedMaterial != null)
					{
						own.color = sharedMaterial.color;
						own.mainTexture = sharedMaterial.mainTexture;
						own.shader = sharedMaterial.shader;
						own.renderQueue = sharedMaterial.renderQueue;
					}
				}
				return own;
			}
			set { own = value; }
		}

		/// <summary>The renderer's own materials: one slot here, the one that material gives.</summary>
		public Material[] materials
		{
			get { return new Material[] { material }; }
		}

		public int sortingOrder { get; set; }

		public string sortingLayerName { get; set; } = "Default";

		public int sortingLayerID
		{
			get { return SortingLayer.NameToID(sortingLayerName); }
			set { sortingLayerName = SortingLayer.IDToName(value); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform rootBone { get; set; }

		public Transform[] bones { get; set; } = new Transform[0];
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		public Color color { get; set; } = Color.white;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; }

		public Color color { get; set; } = Color.white;
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Collider2D : Behaviour
	{
		/// <summary>
		/// The world box the collider covers, flat in z.
		/// </summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		/// <summary>
		/// Whether the world point lies in the collider's box (edges included), in x and y.
		/// </summary>
		public bool OverlapPoint(Vector2 point)
		{
			Bounds box = bounds;
			return point.x >= box.min.x && point.x <= box.max.x && point.y >= box.min.y && point.y <= box.max.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		public Vector2 offset { get; set; }

		/// <summary>
		/// The offset and size scaled by the object's world scale, around its world position; the
		/// object is taken as not rotated.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				Vector3 center = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0f);
				Vector3 boxSize = new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0f);
				return new Bounds(center, boxSize);
			}
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }

		public Vector3 point { get; set; }

		public Transform transform
		{
			get { return collider == null ? null : collider.transform; }
		}
	}

	public static class Physics
	{
		// Hits the nearest enabled box collider of the given layers that the ray passes through.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = maxDistance;
			bool hit = false;
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
			{
				if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0)
					continue;
				Vector3 o = box.transform.InverseTransformPoint(ray.origin) - box.center;
				Vector3 d = box.transform.InverseTransformPoint(ray.origin + ray.direction) - box.transform.InverseTransformPoint(ray.origin);
				Vector3 half = box.size * 0.5f;
				float tmin = float.NegativeInfinity;
				float tmax = float.PositiveInfinity;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					if (Math.Abs(d[i]) < 1e-8f)
					{
						miss = o[i] < -half[i] || o[i] > half[i];
						continue;
					}
					float t1 = (-half[i] - o[i]) / d[i];
					float t2 = (half[i] - o[i]) / d[i];
					tmin = Math.Max(tmin, Math.Min(t1, t2));
					tmax = Math.Min(tmax, Math.Max(t1, t2));
				}
				if (miss || tmax < Math.Max(tmin, 0f))
					continue;
				float dist = Math.Max(tmin, 0f);
				if (dist <= best)
				{
					best = dist;
					hit = true;
					hitInfo = new RaycastHit { collider = box, point = ray.GetPoint(dist) };
				}
			}
			return hit;
		}
	}

	public class Animator : Behaviour
	{
		// Keyed by StringToHash, so a value set by name and one set by id are the same parameter.
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

		public float speed { get; set; } = 1f;

		/// <summary>The state last asked for by Play.</summary>
		public string currentState { get; private set; }

		// The controller's states as the view map gives them (none: nothing plays); the clip of the
		// current state, its time, and whether it has been evaluated since it was entered.
		[SerializeField]
		internal RuntimeAnimatorController controller;
		AnimationClip clip;
		float clipTime;
		bool clipStarted;
		static readonly List<Animator> animating = new List<Animator>();

		public void Play(string stateName)
		{
			Enter(stateName);
		}

		public void Play(string stateName, int layer, float normalizedTime = 0f)
		{
			Enter(stateName);
		}

		/// <summary>Blends into a state; with nothing drawn, the state is taken at once.</summary>
		public void CrossFade(string stateName, float transitionDuration)
		{
			Enter(stateName);
		}

		void Enter(string stateName)
		{
			currentState = stateName;
			clip = controller == null ? null : controller.Find(stateName);
			clipTime = 0f;
			clipStarted = false;
			if (clip != null && !animating.Contains(this))
				animating.Add(this);
		}

		/// <summary>
		/// The animators' step of the player loop (after Update, before LateUpdate): a set trigger
		/// takes the transition to the state of its name; the current state's clip advances and its
		/// events whose time it passes are sent to the animator's object, a clip of no length ending
		/// at once. An inactive animator does not advance.
		/// </summary>
		internal static void UpdateAll(float deltaTime)
		{
			foreach (Animator a in animating.ToArray())
			{
				if (a.destroyed)
				{
					animating.Remove(a);
					continue;
				}
				if (!a.isActiveAndEnabled)
					continue;
				foreach (AnimationClip c in a.controller.clips)
				{
					int id = StringToHash(c.name);
					if (a.parameters.TryGetValue(id, out object set) && set is bool on && on)
					{
						a.parameters[id] = false;
						a.Enter(c.name);
						break;
					}
				}
				AnimationClip playing = a.clip;
				if (playing == null || (a.clipStarted && a.clipTime >= playing.length))
					continue;
				float from = a.clipTime;
				bool first = !a.clipStarted;
				a.clipStarted = true;
				a.clipTime = Math.Min(from + deltaTime * a.speed, playing.length);
				foreach (AnimationEvent e in playing.events.ToArray())
				{
					if ((first ? e.time >= from : e.time > from) && e.time <= a.clipTime && a.clip == playing)
					{
						if (!Messages.Send(a.gameObject, e.functionName, null))
							Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + playing.name + "' has no receiver!");
					}
				}
			}
		}

		public void SetTrigger(string name)
		{
			parameters[StringToHash(name)] = true;
			if (controller != null && !animating.Contains(this))
				animating.Add(this);
		}

		public void SetBool(string name, bool value)
		{
			parameters[StringToHash(name)] = value;
		}

		public void SetInteger(string name, int value)
		{
			parameters[StringToHash(name)] = value;
		}

		public void SetFloat(string name, float value)
		{
			parameters[StringToHash(name)] = value;
		}

		public void SetTrigger(int id)
		{
			parameters[id] = true;
			if (controller != null && !animating.Contains(this))
				animating.Add(this);
		}

		public void SetBool(int id, bool value)
		{
			parameters[id] = value;
		}

		public void SetInteger(int id, int value)
		{
			parameters[id] = value;
		}

		public void SetFloat(int id, float value)
		{
			parameters[id] = value;
		}

		public float GetFloat(string name)
		{
			return parameters.TryGetValue(StringToHash(name), out object v) && v is float f ? f : 0f;
		}

		public static int StringToHash(string name)
		{
			int hash = 0;
			foreach (char c in name)
				hash = hash * 31 + c;
			return hash;
		}
	}

	public class AnimationState
	{
		public string name { get; set; }

		public float speed { get; set; } = 1f;

		public float time { get; set; }

		public float length { get; set; }

		public AnimationClip clip { get; set; }

		public static implicit operator bool(AnimationState state)
		{
			return state != null;
		}
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;

		public AnimationClip clip { get; set; }

		public bool isPlaying
		{
			get { return playing != null; }
		}

		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState s))
				{
					s = new AnimationState { name = name };
					states[name] = s;
				}
				return s;
			}
		}

		public bool Play()
		{
			playing = clip != null ? clip.name : "";
			return true;
		}

		public bool Play(string animation)
		{
			playing = animation;
			return true;
		}

		public void Stop()
		{
			playing = null;
		}

		public void CrossFade(string animation, float fadeLength)
		{
			playing = animation;
		}

		public void Rewind()
		{
			foreach (AnimationState s in states.Values)
				s.time = 0f;
		}

		public void Sample()
		{
		}

		public bool IsPlaying(string name)
		{
			return playing == name;
		}
	}

	public class ParticleSystem : Component
	{
		bool running;

		public float startSpeed { get; set; } = 5f;

		public float startSize { get; set; } = 1f;

		public float startLifetime { get; set; } = 5f;

		public bool enableEmission { get; set; } = true;

		public float duration { get; set; } = 5f;

		public bool loop { get; set; } = true;

		public bool isPlaying
		{
			get { return running; }
		}

		public void Play()
		{
			running = true;
		}

		public void Stop()
		{
			running = false;
		}

		/// <summary>Advances the system by t seconds and leaves it paused, as Unity does; Play resumes it.</summary>
		public void Simulate(float t)
		{
			running = false;
		}

		public void Clear()
		{
		}

		/// <summary>Clears this system and, with withChildren, every system under it.</summary>
		public void Clear(bool withChildren)
		{
			Clear();
			if (!withChildren)
				return;
			foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (child != this)
					child.Clear();
			}
		}
	}

	public class AudioSource : Behaviour
	{
		bool running;

		public AudioClip clip { get; set; }

		public float volume { get; set; } = 1f;

		public bool loop { get; set; }

		public bool isPlaying
		{
			get { return running; }
		}

		public void Play()
		{
			running = clip != null;
		}

		public void Stop()
		{
			running = false;
		}
	}
}
