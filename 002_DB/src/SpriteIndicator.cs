/*
 * Abstract base for tile indicators that are kept on the sorting layer chosen by an
 * ISortingLayerCalculator. Start gathers every SortingOrderModifier in the children, inactive ones
 * included. A layer change is deferred: SetSortingLayerID raises a flag, and the next Update
 * applies the layer to that list once.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SpriteIndicator : MonoBehaviour
{
	[SerializeField]
	protected UISpriteMesh m_Crystal;

	private List<SortingOrderModifier> m_SortingOrderModifiers = new List<SortingOrderModifier>(); 

	void Start()
	{
		// The list is filled once here, so modifiers added to children after Start are not
		// updated.
		GetComponentsInChildren(true, m_SortingOrderModifiers);
	}

	public abstract void UpdateUI( TileData tile );

	private ISortingLayerCalculator m_SortingLayerCalculator;
	private bool m_SortingLayerChanged;

	public void SetSortingLayerID(ISortingLayerCalculator calculator)
	{
		m_SortingLayerCalculator = calculator;
		m_SortingLayerChanged = true;
	}

	void Update()
	{
		if (m_SortingLayerChanged)
		{
			m_SortingLayerChanged = false;
			for (int i = 0; i < m_SortingOrderModifiers.Count; i++)
			{
				m_SortingOrderModifiers[i].sortingLayer = m_SortingLayerCalculator.GetSortingLayerName();
			}
		}
	}
}
