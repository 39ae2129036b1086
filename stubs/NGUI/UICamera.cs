// Stand-in for NGUI's UICamera: the UI's event system. It keeps the touch state (current, currentTouch,
// currentTouchID, hovered and selected objects) and sends NGUI's messages (OnPress, OnClick,
// OnDoubleClick, OnDragStart, OnDrag, OnDragEnd, OnSelect) to the touched object, where UIButton,
// UIEventTrigger, UIToggle and the game's own handlers react.
//
// Entry points for a host (nothing is drawn, so a touch has no picture to land on):
//  - UICamera.Tap(go): a whole touch on that object, as a finger pressing and releasing on it:
//    OnPress(true), OnPress(false), UICamera.onClick, OnClick. It is not delivered when the object is
//    inactive, its collider is off, or no UICamera that draws its layer takes events from it.
//  - Input.Feed(touches) before a frame: the first UICamera's Update hit-tests each touch against the
//    box colliders of the layers that the cameras take events from, and sends the same messages.
//  - UICamera.Hold(finger, go): the touch of that finger that the host feeds next is on that object (no
//    hit test) until it ends, so that a touch fed over frames presses, releases and clicks it.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta
	}

	public class MouseOrTouch
	{
		public Vector2 pos;
		internal Vector2 delta;
		internal Vector2 totalDelta;
		public GameObject current;
		internal GameObject pressed;
		internal GameObject dragged;
		public ClickNotification clickNotification = ClickNotification.Always;
		internal float clickTime;
		internal bool dragStarted;
	}

	public delegate void VoidDelegate(GameObject go);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public static VoidDelegate onClick;
	public static VectorDelegate onDrag;

	public static UICamera current;
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static GameObject hoveredObject;

	const float dragThreshold = 40f;
	const float doubleClickTime = 0.25f;

	static readonly List<UICamera> list = new List<UICamera>();
	static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();
	// The objects that the host's fingers were put down on (Hold), by finger.
	static readonly Dictionary<int, GameObject> held = new Dictionary<int, GameObject>();
	static readonly MouseOrTouch[] mouse = { new MouseOrTouch(), new MouseOrTouch(), new MouseOrTouch() };
	static GameObject mSelected;

	public LayerMask eventReceiverMask = -1;

	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value)
				return;
			if (mSelected != null)
				Notify(mSelected, "OnSelect", false);
			mSelected = value;
			if (mSelected != null)
				Notify(mSelected, "OnSelect", true);
		}
	}

	Camera cachedCamera
	{
		get { return GetComponent<Camera>(); }
	}

	void OnEnable()
	{
		list.Add(this);
		list.Sort((a, b) => CameraDepth(b).CompareTo(CameraDepth(a)));
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	static float CameraDepth(UICamera uc)
	{
		Camera cam = uc.cachedCamera;
		return cam != null ? cam.depth : 0f;
	}

	public static MouseOrTouch GetTouch(int id)
	{
		if (id < 0)
			return GetMouse(-id - 1);
		MouseOrTouch touch;
		if (!touches.TryGetValue(id, out touch))
		{
			touch = new MouseOrTouch();
			touches.Add(id, touch);
		}
		return touch;
	}

	public static MouseOrTouch GetMouse(int button)
	{
		return mouse[button];
	}

	internal static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Finds the object under the screen point: among the enabled box colliders of the layers that each
	/// UICamera takes events from, the one with the highest widget depth under the point. Sets
	/// hoveredObject and the current camera; false when nothing is there.
	/// </summary>
	public static bool Raycast(Vector3 inPos)
	{
		foreach (UICamera uc in list.ToArray())
		{
			Camera cam = uc.cachedCamera;
			if (!uc.enabled || cam == null || !uc.gameObject.activeInHierarchy)
				continue;
			int mask = cam.cullingMask & uc.eventReceiverMask;
			GameObject best = null;
			int bestDepth = int.MinValue;
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
			{
				if (!box.enabled || (mask & (1 << box.gameObject.layer)) == 0 || !Contains(cam, box, inPos))
					continue;
				int depth = RaycastDepth(box.gameObject);
				if (depth >= bestDepth)
				{
					bestDepth = depth;
					best = box.gameObject;
				}
			}
			if (best != null)
			{
				hoveredObject = best;
				current = uc;
				currentCamera = cam;
				return true;
			}
		}
		hoveredObject = null;
		return false;
	}

	static bool Contains(Camera cam, BoxCollider box, Vector3 screenPos)
	{
		Vector3 half = box.size * 0.5f;
		Transform t = box.transform;
		Vector3 a = cam.WorldToScreenPoint(t.TransformPoint(box.center - half));
		Vector3 b = cam.WorldToScreenPoint(t.TransformPoint(box.center + half));
		return screenPos.x >= Mathf.Min(a.x, b.x) && screenPos.x <= Mathf.Max(a.x, b.x)
			&& screenPos.y >= Mathf.Min(a.y, b.y) && screenPos.y <= Mathf.Max(a.y, b.y);
	}

	/// <summary>NGUI orders hits by panel depth, then widget depth.</summary>
	static int RaycastDepth(GameObject go)
	{
		UIWidget w = go.GetComponent<UIWidget>();
		UIPanel p = go.GetComponentInParent<UIPanel>();
		return (p != null ? p.depth * 1000 : 0) + (w != null ? w.depth : 0);
	}

	/// <summary>The first UICamera whose camera draws the layer (and, with events, takes events from it), if any.</summary>
	static UICamera FindForLayer(int layer, bool events)
	{
		foreach (UICamera uc in list)
		{
			Camera cam = uc.cachedCamera;
			if (cam != null && (cam.cullingMask & (events ? (int)uc.eventReceiverMask : -1) & (1 << layer)) != 0)
				return uc;
		}
		return null;
	}

	/// <summary>The host's tap: a touch pressed and released on the object (see the top of this file).</summary>
	public static bool Tap(GameObject go)
	{
		if (!Aim(0, go))
			return false;
		hoveredObject = go;
		ProcessTouch(true, false);
		ProcessTouch(false, true);
		currentTouch = null;
		currentTouchID = -100;
		return true;
	}

	/// <summary>
	/// The host's finger put down on the object: nothing is drawn, so no hit test finds it; the touch of
	/// that finger that the host then feeds to Input is on the object until it lifts. Gives the object's
	/// screen position for that touch; false when a touch would not reach the object (as for Tap), or no
	/// UICamera takes touches.
	/// </summary>
	public static bool Hold(int fingerId, GameObject go, out Vector2 screenPosition)
	{
		screenPosition = Vector2.zero;
		if (list.Count == 0 || !Aim(fingerId, go))
			return false;
		screenPosition = currentTouch.pos;
		held[fingerId] = go;
		currentTouch = null;
		currentTouchID = -100;
		return true;
	}

	// Makes the finger's touch the current one, on the object and at its screen position, if a touch reaches it.
	static bool Aim(int fingerId, GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
			return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled)
			return false;
		UICamera uc = FindForLayer(go.layer, true);
		if (uc == null && FindForLayer(go.layer, false) != null)
			return false;
		current = uc;
		currentCamera = uc != null ? uc.cachedCamera : null;
		currentTouchID = fingerId;
		currentTouch = GetTouch(fingerId);
		Vector2 pos = currentTouch.pos;
		if (currentCamera != null)
		{
			UIWidget w = go.GetComponent<UIWidget>();
			Vector3 world = w != null ? Vector3.Lerp(w.worldCorners[0], w.worldCorners[2], 0.5f) : go.transform.position;
			pos = currentCamera.WorldToScreenPoint(world);
		}
		currentTouch.pos = pos;
		currentTouch.delta = Vector2.zero;
		currentTouch.current = go;
		lastTouchPosition = pos;
		return true;
	}

	/// <summary>The touches that the host fed to Input this frame, handled by the first UICamera only.</summary>
	void Update()
	{
		if (list.Count == 0 || list[0] != this)
			return;
		foreach (Touch touch in Input.touches)
		{
			currentTouchID = touch.fingerId;
			currentTouch = GetTouch(touch.fingerId);
			bool pressed = touch.phase == TouchPhase.Began;
			bool unpressed = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			currentTouch.delta = pressed ? Vector2.zero : touch.position - currentTouch.pos;
			currentTouch.pos = touch.position;
			lastTouchPosition = touch.position;
			current = this;
			currentCamera = cachedCamera;
			GameObject on;
			if (held.TryGetValue(touch.fingerId, out on))
				currentTouch.current = hoveredObject = on;
			else
				currentTouch.current = Raycast(touch.position) ? hoveredObject : null;
			ProcessTouch(pressed, unpressed);
			if (unpressed)
			{
				touches.Remove(touch.fingerId);
				held.Remove(touch.fingerId);
			}
			currentTouch = null;
			currentTouchID = -100;
		}
	}

	static void ProcessTouch(bool pressed, bool unpressed)
	{
		MouseOrTouch t = currentTouch;
		if (pressed)
		{
			t.pressed = t.current;
			t.dragged = t.current;
			t.clickNotification = ClickNotification.Always;
			t.totalDelta = Vector2.zero;
			t.dragStarted = false;
			Notify(t.pressed, "OnPress", true);
			selectedObject = t.pressed;
		}
		else if (t.pressed != null && t.delta.sqrMagnitude > 0f)
		{
			t.totalDelta += t.delta;
			if (!t.dragStarted && t.totalDelta.magnitude > dragThreshold)
			{
				t.dragStarted = true;
				// A touch that moved this far is a drag, not a click.
				t.clickNotification = ClickNotification.None;
				Notify(t.dragged, "OnDragStart", null);
			}
			if (t.dragStarted)
			{
				if (onDrag != null)
					onDrag(t.dragged, t.delta);
				Notify(t.dragged, "OnDrag", t.delta);
			}
		}
		if (unpressed)
		{
			if (t.pressed != null)
			{
				if (t.dragStarted)
					Notify(t.dragged, "OnDragEnd", null);
				Notify(t.pressed, "OnPress", false);
				if (t.pressed == t.current && t.clickNotification != ClickNotification.None)
				{
					float time = Time.realtimeSinceStartup;
					if (onClick != null)
						onClick(t.pressed);
					Notify(t.pressed, "OnClick", null);
					if (t.clickTime + doubleClickTime > time)
						Notify(t.pressed, "OnDoubleClick", null);
					t.clickTime = time;
				}
			}
			t.dragStarted = false;
			t.pressed = null;
			t.dragged = null;
		}
	}
}
