// Stand-in for NGUI's helper classes NGUITools (activation, children, layers, colliders), NGUIMath
// (pivots and widget bounds) and NGUIText (alignment and the measure of printed text). Nothing is drawn:
// text is measured with a plain fixed-advance font (half the font size a character, a full size for
// wide characters, one font size a line).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// As NGUI: activating an object whose children are all inactive activates them too (the older
	/// engine's nested activation, which NGUI keeps for compatibility).
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null)
			return;
		if (state)
			Activate(go.transform);
		else
			go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			if (t.GetChild(i).gameObject.activeSelf)
				return;
		}
		for (int i = 0, imax = t.childCount; i < imax; ++i)
			Activate(t.GetChild(i));
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>Instantiates the prefab under the parent, reset to the parent's origin and layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		return comp;
	}

	public static void AddWidgetCollider(GameObject go)
	{
		AddWidgetCollider(go, false);
	}

	/// <summary>Adds (or resizes) a box collider that covers the object's widgets.</summary>
	public static void AddWidgetCollider(GameObject go, bool considerInactive)
	{
		if (go == null)
			return;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null)
			box = go.AddComponent<BoxCollider>();
		UpdateWidgetCollider(box, considerInactive);
	}

	internal static void UpdateWidgetCollider(BoxCollider box, bool considerInactive)
	{
		GameObject go = box.gameObject;
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null)
		{
			Vector3[] corners = w.localCorners;
			box.center = (corners[0] + corners[2]) * 0.5f;
			box.size = new Vector3(corners[2].x - corners[0].x, corners[2].y - corners[0].y, 0f);
		}
		else
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform, considerInactive);
			box.center = b.center;
			box.size = new Vector3(b.size.x, b.size.y, 0f);
		}
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i)
			SetLayer(t.GetChild(i).gameObject, layer);
	}

	public static void SetChildLayer(Transform t, int layer)
	{
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}

	/// <summary>Marks the object's widgets as changed; with nothing drawn, that refreshes their colliders.</summary>
	public static void SetDirty(Object obj)
	{
		GameObject go = obj as GameObject ?? (obj is Component c ? c.gameObject : null);
		if (go == null)
			return;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
			w.MarkAsChanged();
	}

	public static void Destroy(Object obj)
	{
		if (obj == null)
			return;
		if (obj is GameObject go)
			go.transform.SetParent(null);
		Object.Destroy(obj);
	}

	/// <summary>The four corners of the camera's view at the given distance: bottom-left, top-left, top-right, bottom-right.</summary>
	public static Vector3[] GetWorldCorners(Camera cam, float depth)
	{
		Rect r = cam.rect;
		float x0 = r.xMin * Screen.width, x1 = r.xMax * Screen.width;
		float y0 = r.yMin * Screen.height, y1 = r.yMax * Screen.height;
		return new[]
		{
			cam.ScreenToWorldPoint(new Vector3(x0, y0, depth)),
			cam.ScreenToWorldPoint(new Vector3(x0, y1, depth)),
			cam.ScreenToWorldPoint(new Vector3(x1, y1, depth)),
			cam.ScreenToWorldPoint(new Vector3(x1, y0, depth))
		};
	}

	/// <summary>The first active camera that draws the layer.</summary>
	internal static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
		{
			if ((cam.cullingMask & mask) != 0)
				return cam;
		}
		return null;
	}
}

public static class NGUIMath
{
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom)
			v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight)
			v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right)
			v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight)
			v.y = 1f;
		return v;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans, false);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
	{
		return CalculateRelativeWidgetBounds(trans, trans, considerInactive);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		return CalculateRelativeWidgetBounds(relativeTo, content, false);
	}

	/// <summary>
	/// The bounds of every widget under content (itself included), in relativeTo's local space; empty
	/// bounds at the origin when there is none.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (content == null || relativeTo == null)
			return new Bounds(Vector3.zero, Vector3.zero);
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!considerInactive && !w.enabled)
				continue;
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 v = relativeTo.InverseTransformPoint(corner);
				if (!any)
				{
					min = max = v;
					any = true;
				}
				else
				{
					min = Vector3.Min(min, v);
					max = Vector3.Max(max, v);
				}
			}
		}
		if (!any)
			return new Bounds(Vector3.zero, Vector3.zero);
		return new Bounds((min + max) * 0.5f, max - min);
	}

	/// <summary>Moves trans so that, seen through its layer's camera, it lies over target as seen through target's.</summary>
	public static void OverlayPosition(Transform trans, Transform target)
	{
		Camera myCam = NGUITools.FindCameraForLayer(trans.gameObject.layer);
		Camera worldCam = NGUITools.FindCameraForLayer(target.gameObject.layer);
		if (myCam == null || worldCam == null)
			return;
		Vector3 screen = worldCam.WorldToScreenPoint(target.position);
		Vector3 pos = myCam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
		Transform parent = trans.parent;
		if (parent != null)
		{
			pos = parent.InverseTransformPoint(pos);
			pos.z = trans.localPosition.z;
			trans.localPosition = pos;
		}
		else
		{
			pos.z = trans.position.z;
			trans.position = pos;
		}
	}
}

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified
	}

	/// <summary>The text without NGUI's markup: [rrggbb], [rrggbbaa], [-], [b], [i], [u], [s], [sub], [sup], [url=…] and their ends.</summary>
	internal static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text))
			return text ?? "";
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			if (text[i] == '[')
			{
				int end = text.IndexOf(']', i);
				if (end > i && IsSymbol(text.Substring(i + 1, end - i - 1)))
				{
					i = end;
					continue;
				}
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	static bool IsSymbol(string s)
	{
		switch (s)
		{
			case "-":
			case "b":
			case "/b":
			case "i":
			case "/i":
			case "u":
			case "/u":
			case "s":
			case "/s":
			case "sub":
			case "/sub":
			case "sup":
			case "/sup":
			case "c":
			case "/c":
			case "/url":
				return true;
		}
		if (s.StartsWith("url="))
			return true;
		if (s.Length != 6 && s.Length != 8)
			return false;
		foreach (char ch in s)
		{
			if (!System.Uri.IsHexDigit(ch))
				return false;
		}
		return true;
	}

	static float Advance(char ch, int fontSize)
	{
		return ch >= 0x2E80 ? fontSize : fontSize * 0.5f;
	}

	/// <summary>
	/// The lines that the text takes, wrapped at maxWidth (0: no wrapping) on spaces where it can,
	/// and the width of each.
	/// </summary>
	internal static List<KeyValuePair<string, float>> WrapLines(string text, int fontSize, float maxWidth)
	{
		List<KeyValuePair<string, float>> lines = new List<KeyValuePair<string, float>>();
		foreach (string raw in StripSymbols(text).Replace("\\n", "\n").Split('\n'))
		{
			StringBuilder line = new StringBuilder();
			float width = 0f;
			int lastSpace = -1;
			foreach (char ch in raw)
			{
				float adv = Advance(ch, fontSize);
				if (maxWidth > 0f && width + adv > maxWidth && line.Length > 0)
				{
					if (ch != ' ' && lastSpace > 0)
					{
						string head = line.ToString(0, lastSpace);
						string tail = line.ToString(lastSpace + 1, line.Length - lastSpace - 1);
						lines.Add(new KeyValuePair<string, float>(head, Measure(head, fontSize)));
						line.Clear().Append(tail);
						width = Measure(tail, fontSize);
					}
					else
					{
						lines.Add(new KeyValuePair<string, float>(line.ToString(), width));
						line.Clear();
						width = 0f;
					}
					lastSpace = -1;
					if (ch == ' ')
						continue;
				}
				if (ch == ' ')
					lastSpace = line.Length;
				line.Append(ch);
				width += adv;
			}
			lines.Add(new KeyValuePair<string, float>(line.ToString(), width));
		}
		return lines;
	}

	static float Measure(string s, int fontSize)
	{
		float w = 0f;
		foreach (char ch in s)
			w += Advance(ch, fontSize);
		return w;
	}

	/// <summary>The printed size of the text at the font size, wrapped at maxWidth (0: no wrapping).</summary>
	internal static Vector2 CalculatePrintedSize(string text, int fontSize, float maxWidth)
	{
		if (string.IsNullOrEmpty(text))
			return Vector2.zero;
		List<KeyValuePair<string, float>> lines = WrapLines(text, fontSize, maxWidth);
		float w = 0f;
		foreach (KeyValuePair<string, float> l in lines)
			w = Mathf.Max(w, l.Value);
		return new Vector2(w, lines.Count * fontSize);
	}
}
