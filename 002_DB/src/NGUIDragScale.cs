/*
 * Pinch-to-zoom for an NGUI camera. Each touch's drag positions are recorded by touch id, and when
 * exactly two touches are tracked, the change in distance between their latest two samples nudges
 * the current UI camera's orthographic size.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class NGUIDragScale : MonoBehaviour {

	/// <summary>
	/// This is static, so every instance of this component shares the recorded touches.
	/// </summary>
	private static Dictionary<int,List<Vector2>> dragPos = new Dictionary<int, List<Vector2> >();
	
	public void OnDrag(Vector2 dir)
	{
		dragPos[UICamera.currentTouchID].Add(UICamera.lastTouchPosition);
		if (dragPos.Count == 2)
		{
			List<Vector2> pos1 = null;
			List<Vector2> pos2 = null;
			foreach (List<Vector2> tv in dragPos.Values)
			{
				if (pos1==null)
				{
					pos1 = tv;
				}
				else if (pos2==null)
				{
					pos2 = tv;
				}
			}
			if (pos1!=null && pos1.Count>=2 && pos2!=null && pos2.Count>=2)
			{
				float beginDis = Vector2.Distance(pos1[pos1.Count-1],pos2[pos2.Count-1]);
				float endDis = Vector2.Distance(pos1[pos1.Count-2],pos2[pos2.Count-2]);
				var cameraOutsize = UICamera.currentCamera.GetComponent<Camera>().orthographicSize;
				// Fingers spreading apart shrink the size by 0.01 (zoom in) and pinching grows it
				// by 0.01, clamped to 0.5–2.
				if (beginDis > endDis)
				{
					cameraOutsize -= 0.01f;
				}
				else if (beginDis < endDis)
				{
					cameraOutsize += 0.01f;
				}
				cameraOutsize = Mathf.Clamp(cameraOutsize,0.5f,2);
				UICamera.currentCamera.GetComponent<Camera>().orthographicSize = cameraOutsize;
			}
		}

	}

	public void OnDragStart()
	{
		// The old entry is removed first, so a reused touch id starts with a fresh list.
		dragPos.Remove(UICamera.currentTouchID);
		dragPos.Add(UICamera.currentTouchID,new List<Vector2>());
		dragPos[UICamera.currentTouchID].Add (UICamera.lastTouchPosition);
	}

	public void OnDragEnd()
	{
		dragPos.Remove(UICamera.currentTouchID);
	}
}
