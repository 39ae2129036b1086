using UnityEngine;

/// <summary>
/// The view of one kingdom map tile: the tile set's prefab for the tile, spawned under the map's
/// holder for its kind while the tile is shown and handed back to the pool when it is hidden.
/// Tiles lower in the viewport draw in later sorting layers, so they cover the ones above.
/// </summary>
public class PVPTile : ISortingLayerCalculator
{
	public const int SORTING_LAYER_COUNT = 16;
	public const string SORTING_LAYER_PREFIX = "Tile";

	private TileData m_TileData;
	private PVETile m_TileAsset;

	public PVPTile(TileData tileData)
	{
		m_TileData = tileData;
	}

	/// <summary>
	/// The spawned tile, or null while the tile is hidden or its tile id has no prefab.
	/// </summary>
	public PVETile TileAsset
	{
		get { return m_TileAsset; }
	}

	public void Show()
	{
		if (m_TileAsset == null)
		{
			TileDefinition tileDefinition = null;
			if (!PVPMapData.Tileset.TryGetValue(m_TileData.TileID, out tileDefinition) || PVPSystem.inst.Map == null)
				return;
			GameObject go = PrefabManager.Instance.Spawn(tileDefinition.PrefabName, GetHolder(m_TileData.TileType), Vector3.zero, Quaternion.identity);
			if (go == null)
				return;
			go.transform.localPosition = m_TileData.Position;
			m_TileAsset = go.GetComponent<PVETile>();
			if (m_TileAsset == null)
			{
				PrefabManager.Instance.Destroy(go, true);
				return;
			}
		}
		m_TileAsset.gameObject.SetActive(true);
		m_TileAsset.SetSortingLayerID(this);
		UpdateUI();
	}

	public void Hide()
	{
		if (m_TileAsset != null)
		{
			PrefabManager.Instance.Destroy(m_TileAsset.gameObject, true);
			m_TileAsset = null;
		}
	}

	public void UpdateUI()
	{
		if (m_TileAsset != null)
			m_TileAsset.UpdateUI(m_TileData);
	}

	/// <summary>
	/// Fires the animator trigger named after the event (Attack, Death) on the spawned tile.
	/// </summary>
	public void TriggerEvent(PVPEventType eventType)
	{
		if (m_TileAsset == null)
			return;
		Animator animator = m_TileAsset.GetComponentInChildren<Animator>();
		if (animator != null)
			animator.SetTrigger(eventType.ToString());
	}

	public int GetSortingLayerID()
	{
		return SortingLayer.NameToID(GetSortingLayerName());
	}

	/// <summary>
	/// Sorted by the tile's last row: a tile ySize tiles tall reaches (ySize - 1) half tiles below
	/// its anchor.
	/// </summary>
	public string GetSortingLayerName()
	{
		int sizeX = 1;
		int sizeY = 1;
		m_TileData.GetMultiTileSize(out sizeX, out sizeY);
		Rect viewport = m_TileData.Container.Viewport;
		return GetSortingLayerName(CalculateSortingLayerIndex(viewport, m_TileData.Position.y, sizeY));
	}

	/// <summary>
	/// Splits the viewport into SORTING_LAYER_COUNT bands from top to bottom and gives the band of
	/// the object's lowest row. The map's viewports have y going down (negative height); either
	/// order of the edges works. For example, an object halfway down a viewport gets band 8.
	/// </summary>
	public static int CalculateSortingLayerIndex(Rect viewport, float py, float ySize)
	{
		float top = Mathf.Max(viewport.yMin, viewport.yMax);
		float height = Mathf.Abs(viewport.height);
		if (height <= 0f)
			return 0;
		float bottom = py - (ySize - 1f) * 0.5f * PVPMapData.PixelsPerTile.y;
		int index = Mathf.FloorToInt((top - bottom) / height * SORTING_LAYER_COUNT);
		return Mathf.Clamp(index, 0, SORTING_LAYER_COUNT - 1);
	}

	public static string GetSortingLayerName(int index)
	{
		return SORTING_LAYER_PREFIX + index;
	}

	/// <summary>
	/// The map's holder object for the tile's kind.
	/// </summary>
	private static Transform GetHolder(TileType tileType)
	{
		PVPMap map = PVPSystem.inst.Map;
		switch (tileType)
		{
			case TileType.City:
			case TileType.Camp:
			case TileType.GveCamp:
				return map.Cities;
			case TileType.Resource1:
			case TileType.Resource2:
			case TileType.Resource3:
			case TileType.Resource4:
				return map.Resources;
			case TileType.Encounter:
				return map.Monsters;
			case TileType.WonderTree:
			case TileType.MiniWonder:
				return map.Wonders;
			case TileType.AllianceFortress:
				return map.Fortress;
			case TileType.Water:
				return map.Water;
			default:
				return map.Terrains;
		}
	}
}
