/*
 * Represents one rectangular block of map tiles and drives its loading, culling and lookups. The
 * constructor fills only the cells of a checkerboard pattern, so half the grid is null and every
 * loop skips those cells. Reset moves the block onto the block containing a given location,
 * recomputing its tile origin, pixel rectangle and world origin and re-placing every tile.
 * BeginLoading then requests the terrain asset asynchronously; a successful load parses it into
 * the tiles and sets the StaticLoaded bit, while EndLoading sets the DynamicLoaded bit.
 * UpdateViewport records a view rectangle that the next CullAndShow uses to show or hide tiles.
 */
using System.Collections;
using System;
using UnityEngine;

public class BlockData
{
	public const string TERRAIN_JSON    = "TERRAIN";
	public const string REFERENCE_JSON  = "REFERENCE";
	public const string X_JSON          = "X";
	public const string Y_JSON          = "Y";
	public const string X_REF_JSON      = "X_REF";
	public const string Y_REF_JSON      = "Y_REF";

	/// <summary>
	/// Load state flags combined with bitwise OR; Loaded is StaticLoaded and DynamicLoaded together
	/// (0x01 | 0x02 = 0x03).
	/// </summary>
	public static class LoadState
	{
		public const int Unloaded           = 0;
		public const int StaticLoaded       = 0x01;
		public const int DynamicLoaded      = 0x02;
		public const int Loaded             = 0x03;
	}

	/// <summary>
	/// Rect世界坐标下绝对值
	/// </summary>
	public Rect Viewport { get; protected set; }
	/// <summary>
	/// True only once both loading bits are set, that is after the terrain load completed and
	/// EndLoading ran.
	/// </summary>
	public bool IsLoaded             { get { return m_State == LoadState.Loaded; } }
	/// <summary>
	/// True as soon as either loading bit is set, so culling can start before the block is fully
	/// loaded.
	/// </summary>
	public bool CanShow              { get { return ((m_State & LoadState.StaticLoaded) > 0 || (m_State & LoadState.DynamicLoaded) > 0); } }

	/// <summary>
	/// Computed from the block origin on every read; see CalculateBlockID.
	/// </summary>
	public int  BlockID              { get { return CalculateBlockID(m_Origin.X, m_Origin.Y); } }
	public int  KingdomID            { get { return m_Origin.K; } }
	public Coordinate Origin         { get { return m_Origin; } }
	public WorldCoordinate WorldOrigin         { get { return m_WorldOrigin; } }

	private string            m_JsonFilePath     = null;
	/// <summary>
	/// Indexed [x offset, y offset] from m_Origin; cells where the two offsets differ in parity
	/// stay null.
	/// </summary>
	private TileData[,]       m_Tiles            = null;
	private Coordinate        m_Origin           = new Coordinate();
	private WorldCoordinate   m_WorldOrigin      = new WorldCoordinate();
	/// <summary>
	/// Pixel rectangle of the block; its height is negative because tile pixel y decreases as the
	/// row index grows.
	/// </summary>
	private Rect              m_Dimension        = new Rect();
	private int               m_State            = LoadState.Unloaded;
	/// <summary>
	/// Set by UpdateViewport and cleared only when CullAndShow actually runs, so a viewport change
	/// made before the block can show is still applied later.
	/// </summary>
	private bool              m_ViewportChanged  = false;
	/// <summary>
	/// Whether the block overlapped the viewport at the last cull; lets the hide pass run once when
	/// the block leaves view instead of on every cull.
	/// </summary>
	private bool              m_LastDisplaying   = false;

	public BlockData()
	{
		int countX = (int)PVPMapData.TilesPerBlock.x;
		int countY = (int)PVPMapData.TilesPerBlock.y;
		m_Tiles = new TileData[countX, countY];
		
		for(int i = 0; i < countX; ++i)
		{
			for(int j = 0; j < countY; ++j)
			{
				// Keeps a tile only when i and j have the same parity: (2,4) and (1,3) get tiles,
				// (1,2) stays null.
				if ((i & 1 ^ j & 1) == 0)
				{
					var tile = new TileData(this);
					m_Tiles[i, j] = tile;
				}
				else
				{
					m_Tiles[i, j] = null;
				}
			}
		}
	}

	/// <summary>
	/// Must run before BeginLoading, since it sets the asset path that LoadTerrain requests.
	/// </summary>
	public void Reset(Coordinate location)
	{
		int blockXIndex = PVPMapData.GetBlockXIndexByTileX(location.X);
		int blockYIndex = PVPMapData.GetBlockYIndexByTileY(location.Y);

        int countX = (int)PVPMapData.TilesPerBlock.x;
        int countY = (int)PVPMapData.TilesPerBlock.y;

        m_JsonFilePath = string.Format("TextAsset/Kingdom/k{0}_x{1}_y{2}", 1, blockXIndex, blockYIndex);

        m_Origin.K = location.K;
        // Snaps the origin to the block's first tile: the block index times the tiles per block.
        m_Origin.X = blockXIndex * countX;
        m_Origin.Y = blockYIndex * countY;
        var pixelPosition = PVPMapData.ConvertTileKXYToPixelPosition(m_Origin);
        m_Dimension.x = pixelPosition.x;
        m_Dimension.y = pixelPosition.y;
        m_Dimension.width = PVPMapData.PixelsPerBlock.x;
        // Negative height makes the rectangle extend downward from the top-left corner;
        // CullAndShow passes allowInverse so Overlaps still accepts it.
        m_Dimension.height = -PVPMapData.PixelsPerBlock.y;
        m_WorldOrigin = PVPMapData.ConvertPixelPositionToWorldCoordinate(pixelPosition);

		for(int i = 0; i < countX; ++i)
		{
			for(int j = 0; j < countY; ++j)
			{
				TileData tile = m_Tiles[i, j];
				if (tile == null)
					continue;

				tile.Reset();
                // Coordinate is a struct, so this copies the origin and the next two lines offset
                // only the tile's own copy.
                tile.Location = m_Origin;
                tile.Location.X = tile.Location.X + i;
                tile.Location.Y = tile.Location.Y + j;
                tile.WorldLocation = m_WorldOrigin;
                tile.WorldLocation.X = tile.WorldLocation.X + i;
                tile.WorldLocation.Y = tile.WorldLocation.Y + j;
                // Each index step moves the tile by a quarter tile in pixels, right for i and down
                // for j, matching the negative block height.
                tile.Position.x = m_Dimension.x + PVPMapData.PixelsPerQuarterTile.x * i;
                tile.Position.y = m_Dimension.y - PVPMapData.PixelsPerQuarterTile.y * j;
                tile.Position.z = 0;
			}
		}
		// Back to Unloaded so the next BeginLoading loads the new block's asset.
		m_State = LoadState.Unloaded;
	}

	/// <summary>
	/// Resets the tiles and zeroes origin and rectangle but keeps the tile array, so a later Reset
	/// can place the same tile objects again.
	/// </summary>
	public void Dispose()
	{
        int countX = (int)PVPMapData.TilesPerBlock.x;
        int countY = (int)PVPMapData.TilesPerBlock.y;

		for(int i = 0; i < countX; ++i)
		{
			for(int j = 0; j < countY; ++j)
			{
				TileData tile = m_Tiles[i, j];
				if (tile == null)
					continue;

				tile.Reset();
			}
		}
        m_Origin = new Coordinate();
        m_Dimension = new Rect();
		m_State = LoadState.Unloaded;
	}

    public void UpdateViewport(Rect viewport)
    {
        Viewport = viewport;
        m_ViewportChanged = true;
    }

    /// <summary>
    /// Does nothing until the viewport has changed and at least one load bit is set.
    /// </summary>
    public void CullAndShow()
    {
        if (m_ViewportChanged && CanShow)
        {
            int countX = (int)PVPMapData.TilesPerBlock.x;
            int countY = (int)PVPMapData.TilesPerBlock.y;
            // allowInverse lets the negative-height block rectangle be compared correctly.
            var curDisplaying = Viewport.Overlaps(m_Dimension, true);
            // When the block overlaps, each tile is shown or hidden by whether its own position
            // lies in the viewport.
            if (curDisplaying)
            {
                for (int i = 0; i < countX; ++i)
                {
                    for (int j = 0; j < countY; ++j)
                    {
                        TileData tile = m_Tiles[i, j];
                        ShowOrHide(Viewport, tile);
                    }
                }
            }
            else if (m_LastDisplaying)
            {
                // The block just left view: hide every tile once; later culls while out of view
                // skip this loop because m_LastDisplaying is then false.
                for (int i = 0; i < countX; ++i)
                {
                    for (int j = 0; j < countY; ++j)
                    {
                        TileData tile = m_Tiles[i, j];
                        if (tile != null)
                            tile.Hide();
                    }
                }
            }
            m_LastDisplaying = curDisplaying;
            m_ViewportChanged = false;
        }
    }

    /// <summary>
    /// Refreshes only tiles whose position lies inside the last stored viewport; null cells are
    /// skipped in UpdateTileUI.
    /// </summary>
    public void UpdateUI()
    {
        int countX = (int)PVPMapData.TilesPerBlock.x;
        int countY = (int)PVPMapData.TilesPerBlock.y;
        for (int i = 0; i < countX; ++i)
        {
            for (int j = 0; j < countY; ++j)
            {
                TileData tile = m_Tiles[i, j];
                UpdateTileUI(Viewport, tile);
            }
        }
    }

	/// <summary>
	/// Starts the terrain load only from the Unloaded state; the StaticLoaded bit is set later in
	/// the load callback.
	/// </summary>
	public void BeginLoading()
	{
		if (m_State == LoadState.Unloaded)
			LoadTerrain();
	}

	/// <summary>
	/// Sets the second loading bit; together with a finished terrain load this makes IsLoaded true.
	/// </summary>
	public void EndLoading()
	{
		m_State |= LoadState.DynamicLoaded;
	}

	/// <summary>
	/// x and y are absolute tile coordinates; the point is inside when it is in the same kingdom
	/// and its offset from the origin lies in [0, count). With origin X 20 and 10 tiles per block,
	/// x 29 is inside and x 30 is not.
	/// </summary>
	public bool ContainsPoint(int k, int x, int y)
	{
        if (m_Origin.K == k)
        {
            int countX = (int)PVPMapData.TilesPerBlock.x;
            int countY = (int)PVPMapData.TilesPerBlock.y;
            var offx = x - m_Origin.X;
            var offy = y - m_Origin.Y;
            return 0 <= offx && offx < countX && 0 <= offy && offy < countY;
        }
      	return false;
	}

	public bool ContainsPoint(Coordinate location)
	{
        return ContainsPoint(location.K, location.X, location.Y);
	}

    /// <summary>
    /// Converts a pixel position to a tile coordinate first, then applies the same kingdom and
    /// range test.
    /// </summary>
    public bool ContainsPoint(Vector2 point)
    {
        var location = PVPMapData.ConvertPixelPositionToTileKXY(point);
        return ContainsPoint(location);
    }

    /// <summary>
    /// Returns null both for points outside the block and for the null checkerboard cells inside
    /// it.
    /// </summary>
    public TileData GetTileAt(int k, int x, int y)
	{
		if (ContainsPoint(k, x, y))
			return m_Tiles[x - m_Origin.X, y - m_Origin.Y];

		return null;
	}

	public TileData GetTileAt(Coordinate location)
	{
        return GetTileAt(location.K, location.X, location.Y);
	}

    /// <summary>
    /// Lookup with absolute x and y in this block's own kingdom, used for the reference entries in
    /// the terrain data.
    /// </summary>
    private TileData GetTileAt(int x, int y)
    {
        return GetTileAt(m_Origin.K, x, y);
    }

    /// <summary>
    /// Finds the unowned Resource1 tile in this block closest to location by squared world
    /// distance; returns null when none qualifies, and the first tile in scan order wins a tie
    /// because the comparison is strict.
    /// </summary>
    public TileData GetSingleNearFarm(Coordinate location)
    {
        int countX = (int)PVPMapData.TilesPerBlock.x;
        int countY = (int)PVPMapData.TilesPerBlock.y;
        var worldLocation = PVPMapData.ConvertTileKXYToWorldCoordinate(location);
        TileData target = null;
        var targetDis = float.MaxValue;
        for(int i = 0; i < countX; ++i)
        {
            for(int j = 0; j < countY; ++j)
            {
                var tile = m_Tiles[i,j];
                if (tile == null)
                    continue;

                if (tile.TileType != TileType.Resource1)
                    continue;

                if (tile.OwnerID != 0)
                    continue;

                var tileWorldLocation = PVPMapData.ConvertTileKXYToWorldCoordinate(tile.Location);
                var dist = WorldCoordinate.DistanceSquared(worldLocation, tileWorldLocation);
                if (dist < targetDis)
                {
                    target = tile;
                    targetDis = dist;
                }
            }
        }
        return target;
    }

    /// <summary>
    /// A tile qualifies only if it exists, does not point to a reference tile, and is Terrain,
    /// WonderTree or None.
    /// </summary>
    static bool CanTeleport(TileData tileData)
    {
        if (tileData == null || tileData.UseReference)
            return false;
        return tileData.TileType == TileType.Terrain || tileData.TileType == TileType.WonderTree || tileData.TileType == TileType.None;
    }

    /// <summary>
    /// Picks the tile in this block nearest to location whose four-tile footprint is free: the tile
    /// itself plus the neighbours at (x-1, y+1), (x+1, y+1) and (x, y+2).
    /// </summary>
    public TileData GetNearEmptyTileForCity(Coordinate location)
    {
        int countX = (int)PVPMapData.TilesPerBlock.x;
        int countY = (int)PVPMapData.TilesPerBlock.y;
        int mapCountX = (int)PVPMapData.TilesPerKingdom.x;
        int mapCountY = (int)PVPMapData.TilesPerKingdom.y;
        var worldLocation = PVPMapData.ConvertTileKXYToWorldCoordinate(location);
        TileData target = null;
        var targetDis = float.MaxValue;
        for (int i = 0; i < countX; ++i)
        {
            for (int j = 0; j < countY; ++j)
            {
                var beginTile = m_Tiles[i, j];
                if (beginTile == null)
                    continue;
                Coordinate tileLocation = beginTile.Location;

                var leftTileLocation = new Coordinate(tileLocation.K, tileLocation.X - 1, tileLocation.Y + 1);
                var rightTileLocation = new Coordinate(tileLocation.K, tileLocation.X + 1, tileLocation.Y + 1);
                var bottomTileLocation = new Coordinate(tileLocation.K, tileLocation.X, tileLocation.Y + 2);
                // Skips tiles whose left or right neighbour would touch or leave the kingdom's
                // outer columns, or whose row is the top or bottom edge row.
                if (0 < leftTileLocation.X && rightTileLocation.X < mapCountX - 1 && 0 < tileLocation.Y && tileLocation.Y < mapCountY - 1)
                {
                    // Neighbours are fetched through the map-wide reference lookup, so they can
                    // lie in other blocks.
                    var leftEmptyTile = PVPMapData.Instance.GetReferenceAt(leftTileLocation);
                    var rightEmptyTile = PVPMapData.Instance.GetReferenceAt(rightTileLocation);
                    var bottomEmptyTile = PVPMapData.Instance.GetReferenceAt(bottomTileLocation);
                    if (leftEmptyTile != null && rightEmptyTile != null && bottomEmptyTile != null && CanTeleport(beginTile) && CanTeleport(leftEmptyTile) && CanTeleport(rightEmptyTile) && CanTeleport(bottomEmptyTile))
                    {
                        var tileWorldLocation = PVPMapData.ConvertTileKXYToWorldCoordinate(beginTile.Location);
                        var dist = WorldCoordinate.DistanceSquared(worldLocation, tileWorldLocation);
                        if (dist < targetDis)
                        {
                            target = beginTile;
                            targetDis = dist;
                        }
                    }
                }
            }
        }
        return target;
    }


    /// <summary>
    /// Forces every existing tile back to plain terrain without touching the load state.
    /// </summary>
    public void ResetToTerrain()
    {
        int countX = (int)PVPMapData.TilesPerBlock.x;
        int countY = (int)PVPMapData.TilesPerBlock.y;
        for (int i = 0; i < countX; ++i)
        {
            for (int j = 0; j < countY; ++j)
            {
                var tile = m_Tiles[i, j];
                if (tile == null)
                    continue;
                tile.ForceResetToTerrain();
            }
        }
    }

    /// <summary>
    /// UpdateUI counterpart of ShowOrHide: acts only on non-null tiles inside the viewport and
    /// never hides anything.
    /// </summary>
    private void UpdateTileUI(Rect viewport, TileData tile)
    {
        if (tile != null && viewport.Contains(tile.Position, true))
            tile.UpdateUI();
    }

	private void ShowOrHide(Rect viewport, TileData tile)
	{
		if (tile != null)
		{
			if (viewport.Contains(tile.Position, true))
				tile.Show();
			else 
				tile.Hide();
		}
	}

	/// <summary>
	/// Block IDs are 1-based in row-major order: with 8 blocks per kingdom row, block indices x 3,
	/// y 2 give 8 * 2 + 3 + 1 = 20.
	/// </summary>
	static public int CalculateBlockID(int tileX, int tileY)
	{
		int blockXIndex = PVPMapData.GetBlockXIndexByTileX(tileX);
		int blockYIndex = PVPMapData.GetBlockYIndexByTileY(tileY);
		int blockID = (int)PVPMapData.BlocksPerKingdom.x * blockYIndex + blockXIndex + 1;

		return blockID;
	}

	/// <summary>
	/// Same snapping as Reset, without changing any block: returns the first tile coordinate of the
	/// block holding location.
	/// </summary>
	static public Coordinate CalculateBlockOrigin(Coordinate location)
	{
		int blockXIndex = PVPMapData.GetBlockXIndexByTileX(location.X);
		int blockYIndex = PVPMapData.GetBlockYIndexByTileY(location.Y);

        int countX = (int)PVPMapData.TilesPerBlock.x;
        int countY = (int)PVPMapData.TilesPerBlock.y;
		Coordinate origin = new Coordinate{K = location.K, X = blockXIndex * countX, Y = blockYIndex * countY};
		return origin;
	}

	/// <summary>
	/// The path is captured so that a callback for an older request is dropped if Reset has changed
	/// the path while the load was pending.
	/// </summary>
	private void LoadTerrain()
	{
		string requestedPath = m_JsonFilePath;
		AssetManager.Instance.LoadAsync(m_JsonFilePath, (o, ret) =>
		{
			if (requestedPath == m_JsonFilePath)
				OnTerrainLoaded(o, ret);
		}, null);
	}

	/// <summary>
	/// On failure the state stays Unloaded, so a later BeginLoading requests the asset again.
	/// </summary>
	private void OnTerrainLoaded(UnityEngine.Object o, bool ret)
	{
		if (!ret)
			return;

        ParseBinary(o);

		m_State |= LoadState.StaticLoaded;
	}

    /// <summary>
    /// Reads the TERRAIN list in the same i-major order, consuming one entry per non-null tile
    /// only, so the list holds just the checkerboard cells; REFERENCE entries give absolute tile X,
    /// Y plus the X_REF, Y_REF values to store, and any that do not land on a tile of this block
    /// are logged as errors.
    /// </summary>
    private void ParseJSON(UnityEngine.Object o)
    {
        TextAsset textAsset = o as TextAsset;
        object orgData = Utils.Json2Object(textAsset.text, true);
        if (orgData == null)
        {
            D.warn(string.Format("{0} is null.", m_JsonFilePath));
            return;
        }

        Hashtable data = orgData as Hashtable;
        ArrayList terrains = data[TERRAIN_JSON] as ArrayList;
        int countX = (int)PVPMapData.TilesPerBlock.x;
        int countY = (int)PVPMapData.TilesPerBlock.y;

        for (int i = 0, index = 0; i < countX; ++i)
        {
            for (int j = 0; j < countY; ++j)
            {
                TileData tileData = m_Tiles[i, j];
                if (tileData == null)
                    continue;
                long terrainInfo = Convert.ToInt32(terrains[index++]);
                tileData.UpdateTerrain(terrainInfo);
            }
        }

        ArrayList referencesInfo = data[REFERENCE_JSON] as ArrayList;

        if (referencesInfo != null)
        {
            for (int i = 0; i < referencesInfo.Count; ++i)
            {
                Hashtable referenceInfo = referencesInfo[i] as Hashtable;

                int referenceX = Convert.ToInt32(referenceInfo[X_JSON]);
                int referenceY = Convert.ToInt32(referenceInfo[Y_JSON]);

                TileData tileData = GetTileAt(referenceX, referenceY);
                if (tileData != null)
                {
                    tileData.ReferenceX = Convert.ToInt32(referenceInfo[X_REF_JSON]);
                    tileData.ReferenceY = Convert.ToInt32(referenceInfo[Y_REF_JSON]);
                }
                else
                    D.error(string.Format("[BlockData]ParseJSON: wrong terrain reference data! JSON: {0} => x{1} y{2}", m_JsonFilePath, referenceX, referenceY));
            }
        }
    }

	/// <summary>
	/// Reads a 16-byte BlockHeader, then one Int16 terrain value per non-null tile in the
	/// constructor's loop order, then header.referenceCount BlockReference records; reading is
	/// strictly sequential, and the header's offsets and terrainCount are not consulted.
	/// </summary>
	private void ParseBinary(UnityEngine.Object o)
	{
		TextAsset textAsset = o as TextAsset;
		byte[] bytes = textAsset.bytes;
		if(bytes == null)
		{
			D.warn(string.Format("{0} is null.", m_JsonFilePath));
			return;
		}

		using(var memoryStream = new System.IO.MemoryStream(bytes))
		{
			using(var reader = new System.IO.BinaryReader(memoryStream))
			{
				BlockHeader header = new BlockHeader();
				header.Read(reader);

                int countX = (int)PVPMapData.TilesPerBlock.x;
                int countY = (int)PVPMapData.TilesPerBlock.y;

                for (int i = 0; i < countX; ++i)
				{
					for (int j = 0; j < countY; ++j)
					{
						TileData tileData = m_Tiles[i, j];
						if (tileData == null)
							continue;
                        long terrainInfo = reader.ReadInt16();
                        tileData.UpdateTerrain(terrainInfo);
					}
				}


				for(int i = 0; i < header.referenceCount; ++i)
				{
					BlockReference reference = new BlockReference();
					reference.Read(reader);

					// Reference x and y are absolute tile coordinates; entries that fall outside
					// this block or on a null cell are logged.
					TileData tileData = GetTileAt(reference.x, reference.y);
					if(tileData != null)
					{
						tileData.ReferenceX = reference.xRef;
						tileData.ReferenceY = reference.yRef;
					}
					else
						D.error(string.Format("[BlockData]ParseBinary: wrong terrain reference data! JSON: {0} => x{1} y{2}", m_JsonFilePath, reference.x, reference.y));
				}
			}
		}
	}
}
