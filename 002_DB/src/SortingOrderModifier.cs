using UnityEngine;

/// <summary>
/// Puts the renderers of its object on a sorting layer: setting sortingLayer applies the layer name
/// to each of them.
/// </summary>
public class SortingOrderModifier : MonoBehaviour
{
	[SerializeField]
	private string m_SortingLayer = "Default";

	public string sortingLayer
	{
		get
		{
			return m_SortingLayer;
		}
		set
		{
			m_SortingLayer = value;
			Renderer[] renderers = GetComponents<Renderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].sortingLayerName = value;
			}
		}
	}
}
