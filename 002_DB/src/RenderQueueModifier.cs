using UnityEngine;

/// <summary>
/// Draws the renderers under its object, an effect for example, just in front of or just behind a
/// UI widget: each frame they take the render queue of the widget's draw call plus or minus one.
/// Renderers added under the object later (an effect spawned after) are taken on the next frame.
/// </summary>
public class RenderQueueModifier : MonoBehaviour
{
	public enum RenderType
	{
		FRONT,
		BACK
	}

	public UIWidget m_target;
	public RenderType m_type = RenderType.FRONT;

	void LateUpdate()
	{
		// A widget that is not drawn has no draw call and so no queue to follow.
		if (m_target == null || m_target.drawCall == null)
		{
			return;
		}
		int queue = m_target.drawCall.renderQueue + (m_type == RenderType.FRONT ? 1 : -1);
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].material.renderQueue = queue;
		}
	}
}
