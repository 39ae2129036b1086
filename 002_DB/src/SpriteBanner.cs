/*
 * Map banner that shows a name and level through TextMesh labels. CanHaveBanner decides which tile
 * types get one, and subclasses fill it through UpdateUI. SetSortingLayerID only stores a
 * calculator and raises a flag. The next Update copies the calculator's sorting layer name onto
 * every modifier once and then clears the flag.
 */
using UnityEngine;

public class SpriteBanner : MonoBehaviour
{
	public TextMesh m_NameLabel;
	public TextMesh m_LevelLabel;
	public UISpriteMesh m_Background;
	public SortingOrderModifier[] m_SortingOrderModifiers;

	protected Renderer m_NameRenderer;

	// Use this for initialization
	void Start ()
	{
		// Uses Unity's object truthiness, so an unassigned label leaves m_NameRenderer null.
		if( m_NameLabel )
		{
			m_NameRenderer = m_NameLabel.GetComponent<Renderer>();
		}
	}

	/// <summary>
	/// With no label assigned, reading returns an empty string and writing is ignored.
	/// </summary>
	public string Name
	{
		get
		{
			if (m_NameLabel != null)
			{
				return m_NameLabel.text;
			}
			return string.Empty;
		}
		set
		{
			if (m_NameLabel != null)
			{
				m_NameLabel.text = value;
			}
		}
	}

	public string Level
	{
		get
		{
			if (m_LevelLabel != null)
			{
				return m_LevelLabel.text;
			}
			return string.Empty;
		}
		set
		{
			if (m_LevelLabel != null)
			{
				m_LevelLabel.text = value;
			}
		}
	}

	/// <summary>
	/// True for cities, the four resource types, Encounter, GveCamp and AllianceFortress; Camp and
	/// every other type returns false.
	/// </summary>
	public static bool CanHaveBanner(TileType type)
	{
		switch(type)
		{
		case TileType.City:
		case TileType.Resource1:
		case TileType.Resource2:
		case TileType.Resource3:
		case TileType.Resource4:
		case TileType.Encounter:
		case TileType.GveCamp:
		case TileType.AllianceFortress:
			return true;
		default:
			return false;
		}
	}

	public virtual void UpdateUI( TileData tile )
	{

	}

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
			// The flag is cleared before the loop, so several SetSortingLayerID calls in one frame
			// are applied once, with the last calculator.
			m_SortingLayerChanged = false;
			if (m_SortingOrderModifiers != null)
			{
				for (int i = 0; i < m_SortingOrderModifiers.Length; i++)
				{
					m_SortingOrderModifiers[i].sortingLayer = m_SortingLayerCalculator.GetSortingLayerName();
				}
			}
		}
	}
}
