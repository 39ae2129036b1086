using UnityEngine;

/// <summary>
/// Puts every renderer under its object, inactive ones included, on one sorting layer, kept by the
/// layer's id: setting SortingLayerName applies the layer of that name.
/// </summary>
public class RendererSortingLayerIdModifier : MonoBehaviour
{
	[SerializeField]
	private int m_SortingLayerId;

	public string SortingLayerName
	{
		get
		{
			return SortingLayer.IDToName(m_SortingLayerId);
		}
		set
		{
			m_SortingLayerId = SortingLayer.NameToID(value);
			Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].sortingLayerID = m_SortingLayerId;
			}
		}
	}
}
