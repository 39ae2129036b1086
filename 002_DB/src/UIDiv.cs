using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Extended version of the UITable that supports arrangement within a grid by splitting when Xbound is exceeded.
/// </summary>
public class UIDiv : UITable
{

	/// <summary>
	/// The x boundary of a row, after the max width is reached the current row will split and begin a new one.
	/// </summary>

	public int Xbound = 500;

	/// <summary>
	/// The resulting number of rows needed to support the given Xbound. This should be contained within custom offset 
	/// calculations and split logic for Y position indexing.
	/// </summary>

	public int rows = 1;

	/// <summary>
	/// Similar to the code contained within the UITable with the addition of support for an Xbound and logic to split a row
	/// when it is exceeded.
	/// </summary>
	
	protected override void RepositionVariableSize (List<Transform> children)
	{
		// rows is rebuilt on every pass. It starts at 1 and gains one for each wrap.
		rows = 1;
		float xb = 0f;
		float yb = 0f;

		Bounds[] mBounds = new Bounds[children.Count];

		int x = 0;
		int y = 0;
		
		for (int i=0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, !hideInactive);
			Vector3 scale = t.localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			mBounds[i] = b;
			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;
			}
		}
		
		x = 0;
		y = 0;
		
		Vector2 pv = NGUIMath.GetPivotOffset(cellAlignment);

		for (int i=0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			Bounds b = mBounds[i];
			Bounds c = b;
			Bounds bo = b;

			// Wrap rule: a child starts a new row when the row width so far, plus its width and
			// both side paddings, would pass Xbound. Example: Xbound 500, padding.x 5, children
			// 200 wide: the first goes at 0, the second at 210, and the third (420 + 210 = 630)
			// wraps. A first child wider than Xbound also wraps, so it lands on row 2.
			if (xb + c.size.x + padding.x * 2 > Xbound)
			{
				x = 0;
				++y;
				rows = rows + 1;
				xb = 0f; 
				// The step down is the wrapping child's own height plus both vertical paddings.
				yb += (bo.size.y + padding.y * 2f);
				
				Vector3 pos = t.localPosition;
				// Puts the child's left edge at xb, plus padding.x. c and bo are copies of b, so
				// the Lerp terms come to zero.
				pos.x = xb + b.extents.x - b.center.x;
				pos.x -= Mathf.Lerp(0f, b.max.x - b.min.x - (c.max.x - c.min.x), pv.x) - (padding.x);
				
				// With Direction.Down, rows stack toward negative y. Otherwise they stack toward
				// positive y.
				if (direction == Direction.Down)
				{
					pos.y = -yb - b.extents.y - b.center.y;
					pos.y += Mathf.Lerp(b.max.y - b.min.y - (bo.max.y - bo.min.y), 0f, pv.y) - (padding.y);
				}
				else
				{
					pos.y = yb + b.extents.y - b.center.y;
					pos.y -= Mathf.Lerp(0f, b.max.y - b.min.y - (bo.max.y - bo.min.y), pv.y) - (padding.y);
				}

				t.localPosition = pos;
				
				xb += c.size.x + padding.x * 2f;
			}
			else
			{
				Vector3 pos = t.localPosition;
				pos.x = xb + b.extents.x - b.center.x;
				pos.x -= Mathf.Lerp(0f, b.max.x - b.min.x - (c.max.x - c.min.x), pv.x) - (padding.x);
				
				if (direction == Direction.Down)
				{
					pos.y = -yb - b.extents.y - b.center.y;
					pos.y += Mathf.Lerp(b.max.y - b.min.y - (bo.max.y - bo.min.y), 0f, pv.y) - (padding.y);
				}
				else
				{
					pos.y = yb + b.extents.y - b.center.y;
					pos.y -= Mathf.Lerp(0f, b.max.y - b.min.y - (bo.max.y - bo.min.y), pv.y) - (padding.y);
				}
				
				t.localPosition = pos;
				
				xb += c.size.x + padding.x * 2f;
			}
		}
		
		// Apply the origin offset
		if (pivot != UIWidget.Pivot.TopLeft)
		{
			// Moves every child by the pivot's share of the whole table's bounds. Children with a
			// SpringPosition get their target moved instead, so the spring settles at the new
			// spot.
			pv = NGUIMath.GetPivotOffset(pivot);
			
			float xo, yo;
			Bounds bo = NGUIMath.CalculateRelativeWidgetBounds(transform);
			xo = Mathf.Lerp(0f, bo.size.x, pv.x);
			yo = Mathf.Lerp(-bo.size.y, 0f, pv.y);
		
			Transform trans = transform;
		
			for (int i = 0; i < trans.childCount; ++i)
			{
				Transform t = trans.GetChild(i);
				SpringPosition sp = t.GetComponent<SpringPosition>();
			
				if (sp != null)
				{
					sp.target.x -= xo;
					sp.target.y -= yo;
				}
				else
				{
					Vector3 pos = t.localPosition;
					pos.x -= xo;
					pos.y -= yo;
					t.localPosition = pos;
				}
			}
		}
	}

	[ContextMenu("Execute")]
	public override void Reposition ()
	{
		// Init runs only in play mode. The "Execute" context menu in the editor repositions
		// without it.
		if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this))
		{
			Init();
		}
		
		mReposition = false;

		// Cache the transform
		Transform t = transform;

		// Gather a list of all children
		List<Transform> ch = GetChildList();

		// Position the children
		if (ch.Count > 0) {RepositionVariableSize(ch);}

		// Reposition the panel
		if (keepWithinPanel && mPanel != null)
		{
			mPanel.ConstrainTargetToBounds(t, true);

			UIScrollView sv = mPanel.GetComponent<UIScrollView>();
			if (sv != null) sv.UpdateScrollbars(true);
		}

		// Notify the listener
		if (onReposition != null)
			onReposition();
	}
}
