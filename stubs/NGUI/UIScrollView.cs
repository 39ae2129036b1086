// Stand-in for NGUI's scrolling: UIScrollView (moves its content by moving the panel and its clip offset
// the other way, keeps it within bounds, reports drags), UIDragScrollView (passes presses and drags on a
// widget to its scroll view), UICenterOnChild (centres the child nearest the panel's centre),
// UICenterOnClick (a tapped child is centred by the UICenterOnChild above it),
// UIWrapContent (reuses a few children as rows of a long list) and SpringPosition (eases an object to a
// target). Moves that NGUI animates with springs happen at once here; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public bool disableDragIfFits;

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	public OnDragNotification onStoppedMoving;

	bool mPressed;
	bool mDragStarted;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	public bool isDragging
	{
		get { return mPressed && mDragStarted; }
	}

	/// <summary>The bounds of the content's widgets in the scroll view's space.</summary>
	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	public bool canMoveHorizontally
	{
		get
		{
			return movement == Movement.Horizontal || movement == Movement.Unrestricted
				|| (movement == Movement.Custom && customMovement.x != 0f);
		}
	}

	public bool canMoveVertically
	{
		get
		{
			return movement == Movement.Vertical || movement == Movement.Unrestricted
				|| (movement == Movement.Custom && customMovement.y != 0f);
		}
	}

	bool shouldMove
	{
		get
		{
			if (!disableDragIfFits)
				return true;
			Vector4 clip = panel.finalClipRegion;
			Bounds b = bounds;
			return (canMoveHorizontally && b.size.x > clip.z) || (canMoveVertically && b.size.y > clip.w);
		}
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		Vector2 co = p.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		p.clipOffset = co;
	}

	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
		if (!canMoveHorizontally)
			constraint.x = 0f;
		if (!canMoveVertically)
			constraint.y = 0f;
		if (constraint.sqrMagnitude > 0.1f)
		{
			MoveRelative(constraint);
			return true;
		}
		return false;
	}

	/// <summary>Scrolls so that the shown area sits at x, y (0 to 1) of the content's bounds, from its left and top.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y)
			return;
		UIPanel p = panel;
		Vector4 clip = p.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;
		if (p.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= p.clipSoftness.x;
			right += p.clipSoftness.x;
			bottom -= p.clipSoftness.y;
			top += p.clipSoftness.y;
		}
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);
		Vector3 pos = transform.localPosition;
		if (canMoveHorizontally)
		{
			pos.x += clip.x - ox;
			clip.x = ox;
		}
		if (canMoveVertically)
		{
			pos.y += clip.y - oy;
			clip.y = oy;
		}
		transform.localPosition = pos;
		Vector4 cr = p.baseClipRegion;
		p.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
	}

	/// <summary>Scrolls back to the content's start: its top-left corner.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}

	/// <summary>Brings the scroll bars in line with the content; the game's screens have none to update.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
	}

	/// <summary>Moves the content to where the scroll bars say; with no scroll bars it stays put.</summary>
	public void UpdatePosition()
	{
	}

	/// <summary>A press on the content (from UIDragScrollView) begins or ends a drag.</summary>
	internal void Press(bool pressed)
	{
		if (pressed)
		{
			mPressed = shouldMove;
			mDragStarted = false;
			return;
		}
		bool wasDragging = mPressed && mDragStarted;
		mPressed = false;
		mDragStarted = false;
		if (wasDragging)
		{
			RestrictWithinBounds(false);
			if (onDragFinished != null)
				onDragFinished();
			if (onStoppedMoving != null)
				onStoppedMoving();
		}
	}

	/// <summary>The current touch's movement (UICamera.currentTouch.delta, in screen pixels) scrolls the content.</summary>
	internal void Drag()
	{
		if (!mPressed || UICamera.currentTouch == null)
			return;
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null)
				onDragStarted();
		}
		Vector2 delta = UICamera.currentTouch.delta;
		Vector3 offset = delta;
		Camera cam = UICamera.currentCamera;
		Transform parent = transform.parent;
		if (cam != null && parent != null)
		{
			Vector2 pos = UICamera.currentTouch.pos;
			Vector3 a = parent.InverseTransformPoint(cam.ScreenToWorldPoint(pos - delta));
			Vector3 b = parent.InverseTransformPoint(cam.ScreenToWorldPoint(pos));
			offset = b - a;
		}
		if (movement == Movement.Horizontal)
			offset.y = 0f;
		else if (movement == Movement.Vertical)
			offset.x = 0f;
		else if (movement == Movement.Custom)
		{
			offset.x *= customMovement.x;
			offset.y *= customMovement.y;
		}
		offset.z = 0f;
		MoveRelative(offset);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null)
			scrollView = GetComponentInParent<UIScrollView>();
	}

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled)
			scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled)
			scrollView.Drag();
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public delegate void OnFinished();

	public OnCenterCallback onCenter;
	public OnFinished onFinished;

	GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	void OnEnable()
	{
		Recenter();
	}

	/// <summary>Centres the active child nearest the panel's centre.</summary>
	public void Recenter()
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (sv == null || transform.childCount == 0)
			return;
		Vector3 center = PanelCenter(sv.panel);
		float min = float.MaxValue;
		Transform closest = null;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy)
				continue;
			float sqr = (t.position - center).sqrMagnitude;
			if (sqr < min)
			{
				min = sqr;
				closest = t;
			}
		}
		CenterOn(sv, closest, center);
	}

	public void CenterOn(Transform target)
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (sv != null)
			CenterOn(sv, target, PanelCenter(sv.panel));
	}

	static Vector3 PanelCenter(UIPanel panel)
	{
		Vector4 cr = panel.finalClipRegion;
		return panel.transform.TransformPoint(new Vector3(cr.x, cr.y, 0f));
	}

	void CenterOn(UIScrollView sv, Transform target, Vector3 panelCenter)
	{
		if (target != null)
		{
			mCenteredObject = target.gameObject;
			Transform panelTrans = sv.transform;
			Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(panelCenter);
			if (!sv.canMoveHorizontally)
				offset.x = 0f;
			if (!sv.canMoveVertically)
				offset.y = 0f;
			offset.z = 0f;
			sv.MoveRelative(-offset);
		}
		else
		{
			mCenteredObject = null;
		}
		if (onCenter != null)
			onCenter(mCenteredObject);
		if (onFinished != null)
			onFinished();
	}
}

public class UICenterOnClick : MonoBehaviour
{
	void OnClick()
	{
		UICenterOnChild center = GetComponentInParent<UICenterOnChild>();
		if (center != null && center.enabled)
			center.CenterOn(transform);
	}
}

public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public int minIndex;
	public int maxIndex;
	public OnInitializeItem onInitializeItem;

	readonly List<Transform> mChildren = new List<Transform>();
	UIScrollView mScroll;
	UIPanel mPanel;
	bool mHorizontal;
	bool mFirstTime = true;

	void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
		if (mPanel != null)
			mPanel.onClipMove = WrapContent;
		mFirstTime = false;
	}

	bool CacheScrollView()
	{
		mPanel = GetComponentInParent<UIPanel>();
		mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
		if (mScroll == null)
			return false;
		if (mScroll.movement == UIScrollView.Movement.Horizontal)
			mHorizontal = true;
		else if (mScroll.movement == UIScrollView.Movement.Vertical)
			mHorizontal = false;
		else
			return false;
		return true;
	}

	/// <summary>Orders the children along the scroll direction and lays them out a row apart.</summary>
	public void SortBasedOnScrollMovement()
	{
		if (!CacheScrollView())
			return;
		mChildren.Clear();
		for (int i = 0; i < transform.childCount; ++i)
			mChildren.Add(transform.GetChild(i));
		if (mHorizontal)
			mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else
			mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i);
		}
	}

	/// <summary>Moves the children that left the shown area to its other end, as the next rows of the list.</summary>
	public void WrapContent()
	{
		if (mPanel == null || mScroll == null || mChildren.Count == 0)
			return;
		float extents = itemSize * mChildren.Count * 0.5f;
		float ext2 = extents * 2f;
		Vector3[] corners = mPanel.worldCorners;
		Vector3 c0 = transform.InverseTransformPoint(corners[0]);
		Vector3 c2 = transform.InverseTransformPoint(corners[2]);
		Vector3 center = Vector3.Lerp(c0, c2, 0.5f);
		float min = (mHorizontal ? c0.x : c0.y) - itemSize;
		float max = (mHorizontal ? c2.x : c2.y) + itemSize;
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			Vector3 pos = t.localPosition;
			float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
			if (distance < -extents || distance > extents)
			{
				float shift = distance < -extents ? ext2 : -ext2;
				if (mHorizontal)
					pos.x += shift;
				else
					pos.y += shift;
				distance += shift;
				int realIndex = Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize);
				if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
				{
					t.localPosition = pos;
					UpdateItem(t, i);
				}
			}
			else if (mFirstTime)
			{
				UpdateItem(t, i);
			}
			// Rows out of sight are switched off.
			float p = mHorizontal ? t.localPosition.x : t.localPosition.y;
			t.gameObject.SetActive(p > min && p < max);
		}
	}

	void UpdateItem(Transform item, int index)
	{
		if (onInitializeItem == null)
			return;
		int realIndex = mScroll.movement == UIScrollView.Movement.Vertical
			? Mathf.RoundToInt(item.localPosition.y / itemSize)
			: Mathf.RoundToInt(item.localPosition.x / itemSize);
		onInitializeItem(item.gameObject, index, realIndex);
	}
}

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	[SerializeField]
	float strength = 10f;

	void Update()
	{
		Vector3 pos = transform.localPosition;
		float dt = Mathf.Min(Time.deltaTime, 1f);
		// NGUI's spring: a lerp toward the target of strength/1000 for each millisecond.
		float k = 1f - Mathf.Pow(1f - Mathf.Min(0.001f * strength, 1f), Mathf.RoundToInt(dt * 1000f));
		pos = Vector3.Lerp(pos, target, k);
		if ((pos - target).sqrMagnitude < 0.01f)
		{
			pos = target;
			enabled = false;
		}
		transform.localPosition = pos;
	}
}
