using UnityEngine;

/// <summary>
/// A piece of UI that lives in the map's scene rather than in the 2D UI: Open hangs it under a scene
/// object and shows it there, Close hides it and takes it off that object again, so that it outlives
/// the object it was opened on. ScaleInKingdom keeps its size on screen while the kingdom camera
/// zooms.
/// </summary>
public class SceneUI : MonoBehaviour
{
	private Vector3 m_BaseScale;
	private bool m_BaseScaleKept;

	public virtual void Open(Transform parent)
	{
		KeepBaseScale();
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = m_BaseScale;
		gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
		transform.parent = null;
	}

	/// <summary>
	/// Scales the object by the kingdom camera's size against its usual size: zoomed out twice as far,
	/// the object is twice as large in the scene and so the same size on screen.
	/// </summary>
	protected void ScaleInKingdom()
	{
		TileCamera tileCamera = UI.UIManager.inst.tileCamera;
		if (tileCamera == null || tileCamera.NormalSize <= 0f)
		{
			return;
		}
		KeepBaseScale();
		transform.localScale = m_BaseScale * (tileCamera.Size / tileCamera.NormalSize);
	}

	private void KeepBaseScale()
	{
		if (!m_BaseScaleKept)
		{
			m_BaseScale = transform.localScale;
			m_BaseScaleKept = true;
		}
	}
}
