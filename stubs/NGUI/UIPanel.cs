// Stand-in for NGUI's UIPanel (depth, alpha, clipping region and the constraint of content to it),
// UIRoot (the UI's scale from its height), UIDrawCall (its Clipping kinds), and the camera helpers
// UIStretch, UIViewport, UIDragCamera and UIDraggableCamera, which keep what the game sets on them.
// Nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField]
	float mAlpha = 1f;
	[SerializeField]
	int mDepth;
	[SerializeField]
	UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField]
	Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField]
	Vector2 mClipOffset = Vector2.zero;
	[SerializeField]
	Vector2 mClipSoftness = new Vector2(4f, 4f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
	}

	/// <summary>Centre x, y and size z, w of the clipped area, in the panel's space before its offset.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>Called when the clip offset moves (UIWrapContent listens).</summary>
	internal System.Action onClipMove;

	public Transform cachedTransform
	{
		get { return transform; }
	}

	/// <summary>The width of the soft edge of a SoftClip region.</summary>
	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (mClipOffset == value)
				return;
			mClipOffset = value;
			if (onClipMove != null)
				onClipMove();
		}
	}

	/// <summary>The area that the panel shows: its clip region moved by the offset, or the whole screen when it does not clip.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None)
			{
				UIRoot root = GetComponentInParent<UIRoot>();
				float h = root != null ? root.activeHeight : Screen.height;
				float w = Screen.height == 0 ? h : h * Screen.width / Screen.height;
				return new Vector4(mClipOffset.x, mClipOffset.y, w, h);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	/// <summary>The corners of the shown area in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector4 cr = finalClipRegion;
			float x0 = cr.x - cr.z * 0.5f, x1 = cr.x + cr.z * 0.5f;
			float y0 = cr.y - cr.w * 0.5f, y1 = cr.y + cr.w * 0.5f;
			return new[]
			{
				transform.TransformPoint(new Vector3(x0, y0)),
				transform.TransformPoint(new Vector3(x0, y1)),
				transform.TransformPoint(new Vector3(x1, y1)),
				transform.TransformPoint(new Vector3(x1, y0))
			};
		}
	}

	internal override Vector4 GetSides(Transform relativeTo)
	{
		return SidesOf(worldCorners, relativeTo);
	}

	/// <summary>Brings the panel's widgets up to date at once: with nothing drawn, that places the anchored ones.</summary>
	public void Refresh()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
		{
			if (w.isAnchored)
				w.UpdateAnchors();
		}
	}

	/// <summary>How far content spanning min..max (panel space) must move to lie within the shown area.</summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		Vector2 minArea = new Vector2(cr.x - hx, cr.y - hy);
		Vector2 maxArea = new Vector2(cr.x + hx, cr.y + hy);
		// Content stays inside the soft edge of a SoftClip region.
		if (mClipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea += mClipSoftness;
			maxArea -= mClipSoftness;
		}
		// Content bigger than the area may lie anywhere that still covers the area.
		float contentX = max.x - min.x, contentY = max.y - min.y;
		float areaX = maxArea.x - minArea.x, areaY = maxArea.y - minArea.y;
		if (contentX > areaX)
		{
			float diff = contentX - areaX;
			minArea.x -= diff;
			maxArea.x += diff;
		}
		if (contentY > areaY)
		{
			float diff = contentY - areaY;
			minArea.y -= diff;
			maxArea.y += diff;
		}
		Vector3 offset = Vector3.zero;
		if (min.x < minArea.x)
			offset.x += minArea.x - min.x;
		if (max.x > maxArea.x)
			offset.x -= max.x - maxArea.x;
		if (min.y < minArea.y)
			offset.y += minArea.y - min.y;
		if (max.y > maxArea.y)
			offset.y -= max.y - maxArea.y;
		return offset;
	}

	/// <summary>Moves the target so that its widgets lie within the shown area; true if it moved.</summary>
	public bool ConstrainTargetToBounds(Transform target, bool immediate)
	{
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
		Vector3 offset = CalculateConstrainOffset(b.min, b.max);
		if (offset.magnitude <= 0f)
			return false;
		// Moved at once: there is no spring animation without drawing.
		target.localPosition += offset;
		return true;
	}
}

public class UIDrawCall : MonoBehaviour
{
	/// <summary>The engine's render queue it draws in.</summary>
	public int renderQueue { get; set; }

	public enum Clipping
	{
		None = 0,
		TextureMask = 1,
		SoftClip = 3,
		ConstrainButDontClip = 4
	}
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Flexible,
		Constrained
	}

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>The UI's height in its own units: the screen's, kept within the limits, or the manual height when constrained.</summary>
	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.Flexible)
				return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
			return manualHeight;
		}
	}

	/// <summary>As in NGUI, the root scales the UI so that its height fills the camera's two units.</summary>
	void Update()
	{
		int h = activeHeight;
		if (h > 0)
		{
			float s = 2f / h;
			Vector3 ls = transform.localScale;
			if (Mathf.Abs(ls.x - s) > float.Epsilon || Mathf.Abs(ls.y - s) > float.Epsilon || Mathf.Abs(ls.z - s) > float.Epsilon)
				transform.localScale = new Vector3(s, s, s);
		}
	}
}

/// <summary>Stretches its widget to a container in NGUI by a style set in the prefab; only the container is kept here.</summary>
public class UIStretch : MonoBehaviour
{
	public GameObject container;
}

/// <summary>Fits a camera's viewport to a screen area in NGUI; here it keeps the camera it takes the area from.</summary>
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
}

/// <summary>Forwards drags on its widget to a UIDraggableCamera in NGUI; the game only switches it on and off.</summary>
public class UIDragCamera : MonoBehaviour
{
}

/// <summary>A camera moved by drags in NGUI; the game only shows, hides and places it.</summary>
public class UIDraggableCamera : MonoBehaviour
{
}
