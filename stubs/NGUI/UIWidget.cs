// Stand-in for NGUI's UIRect and UIWidget: a rectangle of the UI with a pivot, size, depth, colour and
// anchors. Nothing is drawn; the state lives in serialized fields so that it survives Instantiate, and
// anchors place the widget each Update as in NGUI.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint()
		{
		}

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	internal bool isAnchored
	{
		get
		{
			return (leftAnchor.target != null) || (rightAnchor.target != null) || (bottomAnchor.target != null) || (topAnchor.target != null);
		}
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Update()
	{
		if (isAnchored)
			OnAnchor();
		OnUpdate();
	}

	internal void UpdateAnchors()
	{
		OnAnchor();
	}

	protected virtual void OnAnchor()
	{
	}

	protected virtual void OnUpdate()
	{
	}

	/// <summary>
	/// The left, bottom, right and top sides of this rectangle in the local space of relativeTo.
	/// </summary>
	internal abstract Vector4 GetSides(Transform relativeTo);

	internal static Vector4 SidesOf(Vector3[] worldCorners, Transform relativeTo)
	{
		Vector3 bl = worldCorners[0], tr = worldCorners[2];
		if (relativeTo != null)
		{
			bl = relativeTo.InverseTransformPoint(bl);
			tr = relativeTo.InverseTransformPoint(tr);
		}
		return new Vector4(bl.x, bl.y, tr.x, tr.y);
	}

	internal static float SideOf(AnchorPoint ap, Transform relativeTo, bool horizontal, float current)
	{
		if (ap.target == null)
			return current;
		UIRect rect = ap.target.GetComponent<UIRect>();
		Vector4 sides = rect != null ? rect.GetSides(relativeTo) : SidesOf(new[] { ap.target.position, ap.target.position, ap.target.position, ap.target.position }, relativeTo);
		float a = horizontal ? sides.x : sides.y;
		float b = horizontal ? sides.z : sides.w;
		return Mathf.Lerp(a, b, ap.relative) + ap.absolute;
	}
}

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	[SerializeField]
	protected Color mColor = Color.white;
	[SerializeField]
	protected Pivot mPivot = Pivot.Center;
	[SerializeField]
	protected int mWidth = 100;
	[SerializeField]
	protected int mHeight = 100;
	[SerializeField]
	protected int mDepth;

	/// <summary>The panel's draw call that draws the widget; nothing is drawn here, so none is made.</summary>
	[NonSerialized]
	public UIDrawCall drawCall;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { SetSize(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetSize(mWidth, value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	internal void SetSize(int w, int h)
	{
		w = Mathf.Max(w, 2);
		h = Mathf.Max(h, 2);
		if (w == mWidth && h == mHeight)
			return;
		mWidth = w;
		mHeight = h;
		MarkAsChanged();
	}

	/// <summary>Bottom-left, top-left, top-right and bottom-right corners in the widget's own space.</summary>
	internal Vector3[] localCorners
	{
		get
		{
			Vector2 offset = NGUIMath.GetPivotOffset(mPivot);
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	internal Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i)
				c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}

	internal override Vector4 GetSides(Transform relativeTo)
	{
		return SidesOf(worldCorners, relativeTo);
	}

	/// <summary>With nothing drawn, a change only keeps the widget's box collider fitted to it.</summary>
	internal void MarkAsChanged()
	{
		if (gameObject != null)
			ResizeCollider();
	}

	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
			NGUITools.UpdateWidgetCollider(box, true);
	}

	/// <summary>Places and sizes the widget between the sides that its anchors name.</summary>
	protected override void OnAnchor()
	{
		Transform parent = transform.parent;
		Vector3[] corners = localCorners;
		Vector3 pos = transform.localPosition;
		float left = pos.x + corners[0].x, bottom = pos.y + corners[0].y;
		float right = pos.x + corners[2].x, top = pos.y + corners[2].y;
		float nl = SideOf(leftAnchor, parent, true, left);
		float nr = SideOf(rightAnchor, parent, true, right);
		float nb = SideOf(bottomAnchor, parent, false, bottom);
		float nt = SideOf(topAnchor, parent, false, top);
		Vector2 pv = NGUIMath.GetPivotOffset(mPivot);
		int w = Mathf.Max(Mathf.FloorToInt(nr - nl + 0.5f), 2);
		int h = Mathf.Max(Mathf.FloorToInt(nt - nb + 0.5f), 2);
		Vector3 np = new Vector3(Mathf.Lerp(nl, nr, pv.x), Mathf.Lerp(nb, nt, pv.y), pos.z);
		if (np != pos)
			transform.localPosition = np;
		SetSize(w, h);
	}
}
