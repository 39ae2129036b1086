using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The kingdom map's data: the blocks of tiles around the view centre (through BlockAgent), the
/// kingdoms' backgrounds (through KingdomAgent), the tile set, and the conversions between the
/// map's coordinate systems.
///
/// Coordinates: a tile is K, X, Y (kingdom, then tile inside it); a WorldCoordinate counts tiles
/// across the whole world, kingdoms laid row by row WorldSize.x wide, kingdom 1 at the top left.
/// Only tiles whose X and Y have the same parity exist (see BlockData). In map pixels each step of
/// X moves a quarter tile right and each step of Y a quarter tile down (pixel y is negative), so
/// the tiles form a diamond grid. The map's world position is its pixel position times
/// GameEngine.tileMapScale.
/// </summary>
public class PVPMapData
{
	public const string TILESET_PATH = "TextAsset/Kingdom/Tileset";
	public const string KINGDOM_PREFAB_NAME = "GROUND_GREEN";

	public static readonly Vector2 WorldSize            = new Vector2(4, 4);
	public static readonly Vector2 TilesPerBlock        = new Vector2(32, 32);
	public static readonly Vector2 TilesPerKingdom      = new Vector2(1024, 1024);
	public static readonly Vector2 BlocksPerKingdom     = new Vector2(TilesPerKingdom.x / TilesPerBlock.x, TilesPerKingdom.y / TilesPerBlock.y);
	public static readonly Vector2 PixelsPerTile        = new Vector2(128, 64);
	public static readonly Vector2 PixelsPerQuarterTile = new Vector2(PixelsPerTile.x / 2, PixelsPerTile.y / 2);
	public static readonly Vector2 PixelsPerBlock       = new Vector2(TilesPerBlock.x * PixelsPerQuarterTile.x, TilesPerBlock.y * PixelsPerQuarterTile.y);
	public static readonly Vector2 PixelsPerKingdom     = new Vector2(TilesPerKingdom.x * PixelsPerQuarterTile.x, TilesPerKingdom.y * PixelsPerQuarterTile.y);

	/// <summary>
	/// Tile definitions by tile id, filled by LoadTileSet.
	/// </summary>
	public static Dictionary<long, TileDefinition> Tileset = new Dictionary<long, TileDefinition>();

	/// <summary>
	/// The first definition of each tile type, which a server object of that type is drawn with.
	/// </summary>
	public static Dictionary<TileType, TileDefinition> TileTypes = new Dictionary<TileType, TileDefinition>();

	/// <summary>
	/// The kingdoms of the kingdom definitions config, by id, filled by Initialize.
	/// </summary>
	public static Dictionary<int, Kingdom> Kingdoms = new Dictionary<int, Kingdom>();

	private static PVPMapData _instance = null;

	public static PVPMapData Instance
	{
		get
		{
			if (_instance == null)
				_instance = new PVPMapData();
			return _instance;
		}
	}

	/// <summary>
	/// Raised when the server has answered a request for the blocks that came into view.
	/// </summary>
	public event Action onEnterKingdomBlock;

	private BlockAgent m_BlockAgent = null;
	private KingdomAgent m_KingdomAgent = null;

	#region tile set
	/// <summary>
	/// Reads the tile set from its text asset, in the config tables' shape: a "headers" row naming
	/// the columns id, prefab, name and type (a TileType value), and one row per tile id.
	/// </summary>
	public static void LoadTileSet()
	{
		Tileset.Clear();
		TileTypes.Clear();

		TextAsset textAsset = AssetManager.Instance.HandyLoad(TILESET_PATH, typeof(TextAsset)) as TextAsset;
		Hashtable table = textAsset != null ? Utils.Json2Object(textAsset.text, true) as Hashtable : null;
		if (table == null)
		{
			D.warn(string.Format("[PVPMapData]LoadTileSet: {0} is missing.", TILESET_PATH));
			return;
		}
		ArrayList headers = table["headers"] as ArrayList;
		if (headers == null)
		{
			D.warn(string.Format("[PVPMapData]LoadTileSet: {0} has no headers.", TILESET_PATH));
			return;
		}
		int iID = ConfigManager.GetIndex(headers, "id");
		int iPrefab = ConfigManager.GetIndex(headers, "prefab");
		int iName = ConfigManager.GetIndex(headers, "name");
		int iType = ConfigManager.GetIndex(headers, "type");
		foreach (object key in table.Keys)
		{
			ArrayList row = table[key] as ArrayList;
			if (row == null || row == headers)
				continue;
			TileDefinition tileDefinition = new TileDefinition();
			tileDefinition.ID = ConfigManager.GetInt(row, iID);
			tileDefinition.PrefabName = ConfigManager.GetString(row, iPrefab);
			tileDefinition.Name = ConfigManager.GetString(row, iName);
			tileDefinition.TileType = (TileType)ConfigManager.GetInt(row, iType);
			tileDefinition.UpdatePrefab();
			Tileset[tileDefinition.ID] = tileDefinition;
			if (!TileTypes.ContainsKey(tileDefinition.TileType))
				TileTypes.Add(tileDefinition.TileType, tileDefinition);
		}
	}
	#endregion

	#region life cycle
	/// <summary>
	/// Makes the block and kingdom agents for a new map (after a restart the old ones hold the
	/// last game's blocks and its disposed request port), and lays out one Kingdom for each kingdom
	/// definition.
	/// </summary>
	public void Initialize()
	{
		m_BlockAgent = new BlockAgent();
		m_BlockAgent.onEnterKingdomBlock = OnEnterKingdomBlock;
		m_KingdomAgent = new KingdomAgent();

		Kingdoms.Clear();
		foreach (KingdomDefinition definition in ConfigManager.inst.DB_KingdomDefinitions.Values)
		{
			int index = definition.internalId - 1;
			int kx = index % (int)WorldSize.x;
			int ky = index / (int)WorldSize.x;
			// The top left corner, with a negative height because rows go down in pixel y.
			Rect dimension = new Rect(kx * PixelsPerKingdom.x, -ky * PixelsPerKingdom.y, PixelsPerKingdom.x, -PixelsPerKingdom.y);
			Kingdoms[definition.internalId] = new Kingdom(definition.internalId, dimension, KINGDOM_PREFAB_NAME);
		}
	}

	/// <summary>
	/// Drops the loaded blocks and kingdom views; the agents stay, so the next UpdateCenter loads
	/// the blocks again.
	/// </summary>
	public void Dispose()
	{
		if (m_BlockAgent != null)
			m_BlockAgent.Dispose();
		if (m_KingdomAgent != null)
			m_KingdomAgent.Dispose();
	}

	private void OnEnterKingdomBlock()
	{
		if (onEnterKingdomBlock != null)
			onEnterKingdomBlock();
	}
	#endregion

	#region view
	/// <summary>
	/// Keeps the block holding the centre and its eight neighbours: those loaded stay, the others
	/// are asked of the server, and blocks no longer among them are let go. Neighbours outside the
	/// world are skipped.
	/// </summary>
	public void UpdateCenter(WorldCoordinate center)
	{
		if (m_BlockAgent == null)
			return;
		int countX = (int)TilesPerBlock.x;
		int countY = (int)TilesPerBlock.y;
		int originX = Mathf.FloorToInt((float)center.X / countX) * countX;
		int originY = Mathf.FloorToInt((float)center.Y / countY) * countY;
		m_BlockAgent.Begin();
		for (int j = -1; j <= 1; ++j)
		{
			for (int i = -1; i <= 1; ++i)
			{
				WorldCoordinate blockOrigin = new WorldCoordinate(originX + i * countX, originY + j * countY);
				m_BlockAgent.SortOrRequest(ConvertWorldCoordinateToPixelPosition(blockOrigin));
			}
		}
		m_BlockAgent.End();
	}

	public void UpdateViewport(Rect viewport)
	{
		if (m_BlockAgent == null)
			return;
		m_BlockAgent.UpdateViewport(viewport);
		m_KingdomAgent.UpdateViewport(viewport);
	}

	public void CullAndShow()
	{
		if (m_BlockAgent == null)
			return;
		m_BlockAgent.CullAndShow();
		m_KingdomAgent.CullAndShow();
	}

	public void UpdateUI()
	{
		if (m_BlockAgent != null)
			m_BlockAgent.UpdateUI();
	}

	/// <summary>
	/// True when the location's block is not loaded yet, so going there asks the server first.
	/// </summary>
	public bool NeedRequestEnterKingdom(Coordinate location)
	{
		if (m_BlockAgent == null)
			return true;
		return m_BlockAgent.NeedRequest(ConvertTileKXYToPixelPosition(location));
	}
	#endregion

	#region server data
	/// <summary>
	/// Applies the server's map rows (one row or a list) to the loaded tiles; each row names its
	/// tile by world_id, x and y. Rows for tiles not loaded are dropped.
	/// </summary>
	public void SetKingdomMap(object orgData)
	{
		ArrayList rows = orgData as ArrayList;
		if (rows == null)
		{
			SetTile(orgData as Hashtable);
			return;
		}
		for (int i = 0; i < rows.Count; ++i)
			SetTile(rows[i] as Hashtable);
	}

	/// <summary>
	/// Clears what stood on the named tiles and turns them back into their terrain.
	/// </summary>
	public void DeleteKingdomMap(object orgData)
	{
		ArrayList rows = orgData as ArrayList;
		if (rows == null)
		{
			DeleteTile(orgData as Hashtable);
			return;
		}
		for (int i = 0; i < rows.Count; ++i)
			DeleteTile(rows[i] as Hashtable);
	}

	private void SetTile(Hashtable row)
	{
		TileData tile = GetTileOfRow(row);
		if (tile != null)
			tile.UpdateServerData(row);
	}

	private void DeleteTile(Hashtable row)
	{
		TileData tile = GetTileOfRow(row);
		if (tile == null)
			return;
		tile.OwnerID = 0;
		tile.CityID = -1;
		tile.MarchID = 0;
		tile.Level = TileData.INVALID_LEVEL;
		tile.Value = TileData.INVALID_VALUE;
		tile.ResourceId = 0;
		tile.ResetToTerrain(true);
	}

	private TileData GetTileOfRow(Hashtable row)
	{
		if (row == null)
			return null;
		Coordinate location = new Coordinate();
		DB.DatabaseTools.UpdateData(row, "world_id", ref location.K);
		DB.DatabaseTools.UpdateData(row, "x", ref location.X);
		DB.DatabaseTools.UpdateData(row, "y", ref location.Y);
		return GetTileAt(location);
	}
	#endregion

	#region tiles
	/// <summary>
	/// The tile at the location, or null when its block is not loaded.
	/// </summary>
	public TileData GetTileAt(int k, int x, int y)
	{
		if (m_BlockAgent == null)
			return null;
		BlockData block = m_BlockAgent.GetBlockAt(k, x, y);
		return block != null ? block.GetTileAt(k, x, y) : null;
	}

	public TileData GetTileAt(Coordinate location)
	{
		return GetTileAt(location.K, location.X, location.Y);
	}

	/// <summary>
	/// For a tile covered by a larger object anchored elsewhere, the anchor tile; otherwise the tile
	/// itself.
	/// </summary>
	public TileData GetReferenceAt(Coordinate location)
	{
		TileData tile = GetTileAt(location);
		if (tile != null && tile.UseReference)
			return GetTileAt(location.K, tile.ReferenceX, tile.ReferenceY);
		return tile;
	}

	public PVPTile GetPVPTile(Coordinate location)
	{
		TileData tile = GetReferenceAt(location);
		return tile != null ? tile.TileView : null;
	}

	public TileData GetNearEmptyTileForCity(Coordinate location)
	{
		if (m_BlockAgent == null)
			return null;
		return m_BlockAgent.GetNearEmptyTileForCity(location);
	}

	public TileData GetSingleNearFarm(Coordinate location)
	{
		if (m_BlockAgent == null)
			return null;
		return m_BlockAgent.GetSingleNearFarm(location);
	}
	#endregion

	#region conversions
	/// <summary>
	/// Floor division, so a tile left of or above the kingdom falls in block -1.
	/// </summary>
	public static int GetBlockXIndexByTileX(int x)
	{
		return Mathf.FloorToInt(x / TilesPerBlock.x);
	}

	public static int GetBlockYIndexByTileY(int y)
	{
		return Mathf.FloorToInt(y / TilesPerBlock.y);
	}

	public static WorldCoordinate ConvertTileKXYToWorldCoordinate(Coordinate location)
	{
		int index = location.K - 1;
		int kx = index % (int)WorldSize.x;
		int ky = index / (int)WorldSize.x;
		return new WorldCoordinate(kx * (int)TilesPerKingdom.x + location.X, ky * (int)TilesPerKingdom.y + location.Y);
	}

	/// <summary>
	/// A point outside the world gets kingdom 0 and keeps its world X and Y.
	/// </summary>
	public static Coordinate ConvertWorldCoordinateToKXY(WorldCoordinate location)
	{
		int countX = (int)TilesPerKingdom.x;
		int countY = (int)TilesPerKingdom.y;
		if (location.X < 0 || location.Y < 0 || location.X >= WorldSize.x * countX || location.Y >= WorldSize.y * countY)
			return new Coordinate(0, location.X, location.Y);
		int kx = location.X / countX;
		int ky = location.Y / countY;
		return new Coordinate(ky * (int)WorldSize.x + kx + 1, location.X % countX, location.Y % countY);
	}

	public static Vector3 ConvertWorldCoordinateToPixelPosition(WorldCoordinate location)
	{
		return new Vector3(location.X * PixelsPerQuarterTile.x, -location.Y * PixelsPerQuarterTile.y, 0);
	}

	/// <summary>
	/// The tile whose diamond holds the point: in steps of a quarter tile the diamonds are the
	/// cells of the grid turned by 45 degrees, u = (x + y) / 2 and v = (y - x) / 2, so rounding u
	/// and v gives the nearest tile, and X = u - v, Y = u + v always have the same parity.
	/// </summary>
	public static WorldCoordinate ConvertPixelPositionToWorldCoordinate(Vector2 pixelPosition)
	{
		float fx = pixelPosition.x / PixelsPerQuarterTile.x;
		float fy = -pixelPosition.y / PixelsPerQuarterTile.y;
		int u = Mathf.FloorToInt((fx + fy) * 0.5f + 0.5f);
		int v = Mathf.FloorToInt((fy - fx) * 0.5f + 0.5f);
		return new WorldCoordinate(u - v, u + v);
	}

	public static Vector3 ConvertTileKXYToPixelPosition(Coordinate location)
	{
		return ConvertWorldCoordinateToPixelPosition(ConvertTileKXYToWorldCoordinate(location));
	}

	public static Coordinate ConvertPixelPositionToTileKXY(Vector2 pixelPosition)
	{
		return ConvertWorldCoordinateToKXY(ConvertPixelPositionToWorldCoordinate(pixelPosition));
	}

	public static Vector3 ConvertWorldCoordinateToWorldPosition(WorldCoordinate location)
	{
		return ConvertWorldCoordinateToPixelPosition(location) * GameEngine.Instance.tileMapScale;
	}

	public static Vector3 ConvertTileKXYToWorldPosition(Coordinate location)
	{
		return ConvertWorldCoordinateToWorldPosition(ConvertTileKXYToWorldCoordinate(location));
	}

	public static WorldCoordinate ConvertWorldPositionToWorldCoordinate(Vector3 worldPosition)
	{
		return ConvertPixelPositionToWorldCoordinate(worldPosition / GameEngine.Instance.tileMapScale);
	}

	public static Coordinate ConvertWorldPositionToTileKXY(Vector3 worldPosition)
	{
		return ConvertWorldCoordinateToKXY(ConvertWorldPositionToWorldCoordinate(worldPosition));
	}
	#endregion
}
