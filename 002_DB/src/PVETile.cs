/*
 * Tile view component that defers its visual updates until the next frame. SetSortingLayerID and
 * UpdateUI only store their argument and set a dirty flag, and Update applies each change once, to
 * all child sprite renderers and to an optional fortress controller. OnFinalize clears the sorting
 * state before the tile is recycled.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVETile : MonoBehaviour, IRecycle
{
    [SerializeField] private bool       m_Centered;
    [SerializeField] private int		m_SizeX = 1;
    [SerializeField] private int		m_SizeY = 1;
    List<SpriteRenderer>  m_SpriteRenderers = new List<SpriteRenderer>();
    private AllianceFortressController m_Fortress = null;
    private ISortingLayerCalculator m_SortingLayerCalculator = null;
    private bool        m_SortingLayerChanged = false;
    private TileData    m_TileData = null;
    private bool        m_TileDataChanged = false;

	// Use this for initialization
	void Start ()
    {
		// Passing true includes inactive children, so hidden sprites also take the sorting layer.
		GetComponentsInChildren<SpriteRenderer>( true, m_SpriteRenderers );
        m_Fortress = GetComponent<AllianceFortressController>();
	}

    public ISortingLayerCalculator calculator
    {
        get
        {
            return m_SortingLayerCalculator;
        }
    }

    public virtual void SetSortingLayerID(ISortingLayerCalculator calculator)
    {
        m_SortingLayerCalculator = calculator;
        // Only marks the change, and the next Update applies it. The calculator must not be null,
        // because Update calls GetSortingLayerID on it.
        m_SortingLayerChanged = true;
    }

    public void UpdateUI(TileData tileData)
    {
        m_TileData = tileData;
        m_TileDataChanged = true;
    }

    protected virtual void UpdateSortingLayer()
    {
        if (m_SortingLayerChanged)
        {
            m_SortingLayerChanged = false;
            // Asks the calculator once and gives the same layer to every renderer and to the
            // fortress, if there is one.
            int sortingLayerID = calculator.GetSortingLayerID();
            for (int i = 0, imax = m_SpriteRenderers.Count; i < imax; i++)
            {
                m_SpriteRenderers[i].sortingLayerID = sortingLayerID;
            }
            if (m_Fortress)
            {
                m_Fortress.SetSortingLayerID(sortingLayerID);
            }
        }
    }

    private void InternalUpdateUI()
    {
        if (m_TileDataChanged)
        {
            m_TileDataChanged = false;
            // Skips the refresh when the tile has no fortress controller or no data was given,
            // although the flag is still cleared.
            if (m_Fortress != null && m_TileData != null)
            {
                m_Fortress.UpdateUI(m_TileData);
            }
        }
    }

    void Update()
    {
        InternalUpdateUI();
        UpdateSortingLayer();
    }

    public int xSize
    {
        get
        {
            return m_SizeX;
        }
    }

    public int ySize
    {
        get
        {
            return m_SizeY;
        }
    }

    public bool IsCenter
    {
        get
        {
            return m_Centered;
        }
    }

    public virtual void OnInitialize()
    {
    }

    public virtual void OnFinalize()
    {
        m_SortingLayerCalculator = null;
        m_SortingLayerChanged = false;
    }
}
