/*
 * Model of one world-map tile inside a BlockData. It holds server fields such as owner, city,
 * march, level, amount, resource id, reference coordinates and type, and looks up the matching
 * user, city and fortress records in the DB managers. It also owns a PVPTile view and a
 * PVPFortressBorder, both created on demand. UpdateServerData merges a Hashtable and marks the
 * tile for regeneration when its id, references or resource change. Regenerate rebuilds the view
 * at once, or after coroutine delays when the tile used to be a monster or a city. A terrain id is
 * kept separately so the tile can fall back to it.
 */
using UnityEngine;
using System;
using System.Runtime.Remoting.Messaging;
using System.Collections;

public class TileData : System.Object
{
	public const int INVALID_LEVEL = 0;
	public const int INVALID_VALUE = 0;
	public const string TILE_KEY = "kingdom_map";
	public const int INVALID_REFERENCE = -1;

	public long TileID;
	public long OwnerID;
	public long MarchID;
	public long CityID;
	public int Level;
	public int Value;
	public int ResourceId;
	
	public Coordinate Location;
	public WorldCoordinate WorldLocation;
	public Vector3 Position;
    /// <summary>
    /// Coordinates of another tile in the same kingdom, or INVALID_REFERENCE (-1) when unset.
    /// </summary>
    public int ReferenceX;
    public int ReferenceY;

    /// <summary>
    /// Records the previous type across an update so Regenerate can delay the rebuild; only
    /// CheckWhatItWas sets these flags.
    /// </summary>
    private bool WasMonster;
	public bool WasCity;

    private Coroutine m_AttackCoroutine;
    private Coroutine m_DeathCoroutine;
	private Coroutine m_TeleportCoroutine;

    private PVPFortressBorder m_FortressView;
    private PVPTile m_TileView;

	/// <summary>
	/// Background terrain id that ResetToTerrain and ForceResetToTerrain copy back into TileID.
	/// </summary>
	private long m_TerrainTileID;
    private DB.UserData m_UserData;
    private DB.CityData m_CityData;
    private DB.AllianceFortressData m_FortressData;

    private TileType m_Type;

	// Debugging guid
	private static int DEBUG_GUID = 0;
	private int m_GUID;

	public BlockData Container { get; protected set; }

	public TileData( BlockData block )
	{
		Container = block;
		// Reset also calls Hide and OnDestroyFortress, which both check for null views, so calling
		// it from the constructor does nothing to any view.
		Reset();
		// A static counter gives each instance a distinct debug id, counting from 0.
		m_GUID = DEBUG_GUID++;
	}
	
	public TileType TileType
    {
        get { return m_Type; }
    }

	public PVPTile TileView
	{
		get { return m_TileView; }
	}

    /// <summary>
    /// The fortress's alliance takes priority over the owner's; with neither record the result is
    /// 0.
    /// </summary>
    public long AllianceID
    {
        get
        {
            if (m_FortressData != null)
                return m_FortressData.allianceId;
            if (m_UserData != null)
                return m_UserData.allianceId;
            return 0;
        }
    }
    public string OwnerName
    {
        get
        {
            if (m_UserData != null)
                return m_UserData.userName;
            return string.Empty;
        }
    }

	public DB.UserData UserData
	{
		get { return m_UserData; }
	}

    public bool UseReference
    {
        // Both references must be set and differ from this tile's own X/Y. At location (10,20),
        // references (10,20) give false and (11,20) give true.
        get { return (ReferenceX != INVALID_REFERENCE) && (ReferenceY != INVALID_REFERENCE) && ((ReferenceX != this.Location.X) || (ReferenceY != this.Location.Y)); }
    }

    public DB.AllianceFortressData FortressData
    {
        get { return m_FortressData; }
    }

	public void Reset()
	{
		TileID = 0;
		m_TerrainTileID = 0;
		OwnerID = 0;
		MarchID = 0;
		// CityID is reset to -1, while the other ids are reset to 0.
		CityID = -1;
		Level = 0;
		Value = 0;
		m_UserData = null;
        m_CityData = null;
        m_FortressData = null;
		ResourceId = 0;
        ReferenceX = INVALID_REFERENCE;
        ReferenceY = INVALID_REFERENCE;
		// Type None makes IsValid false and IsTerrainType true.
		m_Type = TileType.None;

		WasMonster = false;
		WasCity = false;

		// Reset tile viewer (hide it)
		this.Hide();

        OnDestroyFortress();
	}
	
	public bool IsValid()
	{
        return m_Type != TileType.None;
    }

    public bool IsOnBorder
    {
        get { return Location.X == 0 || Location.Y == 0; }
    }

    public bool Teleporting
	{
		get { return m_CityData != null && m_CityData.teleporting;}
	}

	public void Show()
	{
		// Don't show anything if we are teleporting, b/c the view might get into a weird state
		if (Teleporting)
			return;

		// WasCity holds the view back until the teleport delay in Regenerate clears it.
		if (WasCity)
			return;

		if (m_TileView == null)
			m_TileView = new PVPTile(this);

		UpdateUI();
        // The view is created and updated, but it is shown only when Position is inside the
        // container's viewport.
        if (this.Container.Viewport.Contains(this.Position, true))
            m_TileView.Show();
        else
            m_TileView.Hide();
    }
	
	public void Hide()
	{
		if (m_TileView != null)
			m_TileView.Hide();

        // Stopping all three delays means a Reset or Hide during a pending monster or city
        // transition cancels its delayed rebuild.
        if (m_AttackCoroutine != null)
        {
            Utils.StopCoroutine(m_AttackCoroutine);
            m_AttackCoroutine = null;
        }
        if (m_DeathCoroutine != null)
        {
            Utils.StopCoroutine(m_DeathCoroutine);
            m_DeathCoroutine = null;
        }
		if (m_TeleportCoroutine != null)
		{
			Utils.StopCoroutine(m_TeleportCoroutine);
			m_TeleportCoroutine = null;
		}
	}

    public bool GetMultiTileSize(out int outSizeX, out int outSizeY)
    {
        // Defaults to 1x1 and returns false while no view or tile asset exists.
        outSizeX = 1;
        outSizeY = 1;
		if (m_TileView != null && m_TileView.TileAsset != null)
        {
			outSizeX = m_TileView.TileAsset.xSize;
			outSizeY = m_TileView.TileAsset.ySize;
            return true;
        }
        return false;
    }

    public bool IsCenter
    {
        get
        {
			if (m_TileView != null && m_TileView.TileAsset != null)
				return m_TileView.TileAsset.IsCenter;
            return false;
        }
    }

	public void UpdateTerrain(long tileID)
	{
		m_TerrainTileID = tileID;
		// The terrain id is applied only when no server tile id is set and the current type is
		// terrain-like.
		if (TileID == 0 && IsTerrainType)
		{
			ResetToTerrain(false);
		}
	}

	public void ResetToTerrain(bool resetRefs)
	{
		// Runs before TileID and the type change, so the monster or city history comes from the
		// old type.
		CheckWhatItWas();

		if(resetRefs)
		{
			ReferenceX = INVALID_REFERENCE;
			ReferenceY = INVALID_REFERENCE;
		}

		TileID = m_TerrainTileID;

		TileDefinition tileDefinition = null;
		PVPMapData.Tileset.TryGetValue(TileID, out tileDefinition);
		// When the id is missing from Tileset, m_Type keeps its previous value.
		if (tileDefinition != null)
			m_Type = tileDefinition.TileType;

		Regenerate();
	}

	/// <summary>
	/// Unlike ResetToTerrain, this skips the history check and the delays, and rebuilds at once.
	/// </summary>
	public void ForceResetToTerrain()
	{
		TileID = m_TerrainTileID;

		TileDefinition tileDefinition = null;
		PVPMapData.Tileset.TryGetValue(TileID, out tileDefinition);
		if (tileDefinition != null)
			m_Type = tileDefinition.TileType;

		InternalRegenerate();
	}

	private void CheckWhatItWas()
	{
		if( !WasMonster )
		{
			if (m_Type == TileType.Encounter)
				WasMonster = true;
		}
		if( !WasCity )
		{
			if(m_Type == TileType.City)
				WasCity = true;

			// A tile that points at a city tile, or at one that was a city, is also marked
			// WasCity.
			if( UseReference )
			{
				TileData original = PVPMapData.Instance.GetTileAt( this.Location.K, ReferenceX, ReferenceY );
				if( original != null)
				{
					if(original.TileType == TileType.City)
						WasCity = true;
					if( original.WasCity )
						WasCity = true;
				}
			}
		}
	}

	public void UpdateServerData( Hashtable ht)
	{
		// Captures the old type before the new values overwrite it.
		CheckWhatItWas();

		bool needsRegen = false;

		// City
		DB.DatabaseTools.UpdateData(ht, "owner_id", ref OwnerID);
        // User and city records are looked up again on every update, using whatever OwnerID and
        // CityID hold afterward.
        m_UserData = DB.DBManager.inst.DB_User.Get(OwnerID);

		DB.DatabaseTools.UpdateData(ht, "city_id", ref CityID);
        m_CityData = DB.DBManager.inst.DB_City.Get(CityID);
		
		// March
		DB.DatabaseTools.UpdateData(ht, "march_id", ref MarchID);

		// Resource
		DB.DatabaseTools.UpdateData(ht, "resource_level", ref Level);
		DB.DatabaseTools.UpdateData(ht, "resource_amt", ref Value);

		if( ht.ContainsKey("X_REF"))
		{
			int refX = -1;
			// If the value does not parse, int.TryParse sets refX to 0, not -1.
			int.TryParse( ht["X_REF"].ToString(), out refX);
			// needsRegen is OR-accumulated, so any single changed field triggers one Regenerate.
			needsRegen |= ReferenceX != refX;
			ReferenceX = refX;
		}
		if( ht.ContainsKey("Y_REF"))
		{
			int refY = -1;
			int.TryParse( ht["Y_REF"].ToString(), out refY);
			needsRegen |= ReferenceY != refY;
			ReferenceY = refY;
		}

		int refId = 0;
		if( ht.ContainsKey("resource_id"))
		{
			// ResourceId is set here, before the switch, because the AllianceFortress case below
			// looks up the fortress by it.
			int.TryParse( ht["resource_id"].ToString(), out refId);
			needsRegen |= ResourceId != refId;
			ResourceId = refId;
		}

		if( ht.ContainsKey("resource_type"))
		{
			m_Type = (TileType)int.Parse( ht["resource_type"] as string);
			// Basic types map to a TileDefinition through TileTypes and regenerate when the id
			// changes. MiniWonder always regenerates. AllianceFortress only looks up its fortress
			// record, and any other type changes only m_Type.
			switch (m_Type)
			{
				case TileType.City:
				case TileType.Camp:
				case TileType.Resource1:
				case TileType.Resource2:
				case TileType.Resource3:
				case TileType.Resource4:
				case TileType.Encounter:
					{
						TileDefinition tileDefinition = null;
						PVPMapData.TileTypes.TryGetValue(m_Type, out tileDefinition);
						if (tileDefinition != null)
						{
							long nextTileID = tileDefinition.ID;
							needsRegen |= (!(TileID == nextTileID));
							TileID = nextTileID;
						}
						break;
					}
				case TileType.MiniWonder:
					{
						needsRegen = true;
						break;
					}
				case TileType.AllianceFortress:
				{
					m_FortressData = DB.DBManager.inst.DB_AllianceFortress.Get(ResourceId);
					break;
				}
			}
		}

        // WasCity survives only when the tile is no longer a City.
        WasCity &= m_Type != TileType.City;

        if (needsRegen)
		{
			Regenerate();
		}
		// The view and border refresh even when no regeneration is needed.
		OnUpdate();
	}

    void Regenerate()
    {
		// A former monster gets a Death event after 10 s and is rebuilt 5 s later (15 s in all). A
		// former city is rebuilt after 3 s. Each callback nulls its own coroutine field so Hide
		// does not stop one that has already finished.
		if (WasMonster)
        {
            m_AttackCoroutine = Utils.ExecuteInSecs(10, new System.Action(() =>
            {
                m_AttackCoroutine = null;
                TriggerEvent(PVPEventType.Death);
                m_DeathCoroutine = Utils.ExecuteInSecs(5, new System.Action(() =>
                    {
                        m_DeathCoroutine = null;
                        WasMonster = false;
                        InternalRegenerate();
                    }));
            }));
        }
        else if(WasCity)
        {
			m_TeleportCoroutine = Utils.ExecuteInSecs(3, new System.Action(() =>
			{
				m_TeleportCoroutine = null;
				WasCity = false;
				InternalRegenerate();
			}));
        }
        else
        {
            InternalRegenerate();
        }
    }

    void InternalRegenerate()
    {
        // Does nothing until a view exists. Otherwise it hides and then calls Show, which can
        // still return early while teleporting or WasCity.
        if (m_TileView != null)
        {
            m_TileView.Hide();
			Show();
        }
    }

    void OnUpdate()
    {
        // Refreshes the tile view and the fortress border colour, whichever exists.
        if (m_TileView != null)
            m_TileView.UpdateUI();
        if (m_FortressView != null)
            m_FortressView.UpdateZoneBorderColor();
    }

    public void UpdateUI()
    {
        OnUpdate();
    }

    public bool IsResourceType
    {
        get
        {
            return this.TileType == TileType.Resource1 || this.TileType == TileType.Resource2 || this.TileType == TileType.Resource3 || this.TileType == TileType.Resource4;
        }
    }

    public bool IsTerrainType
    {
        get
        {
            return this.TileType == TileType.None || this.TileType == TileType.Terrain || this.TileType == TileType.StaticTerrain;
        }
    }

    public string Name
    {
        get
        {
            TileDefinition tileDefinition = null;
            // Looks up the name in Tileset by the current TileID, or returns an empty string when
            // it is not listed.
            if (PVPMapData.Tileset.TryGetValue(TileID, out tileDefinition))
            {
                return tileDefinition.Name;
            }
            return string.Empty;
        }
    }

	public void TriggerEvent(PVPEventType eventType)
    {
        if (m_TileView != null)
        {
            m_TileView.TriggerEvent(eventType);
        }
    }

    public void BuildZoneBorderMesh(DB.ZoneBorderData borderData)
    {
        // The border object is created on the first build and reused after that.
        if (m_FortressView == null)
            m_FortressView = new PVPFortressBorder();
        m_FortressView.BuildZoneBorderMesh(borderData);
    }

    public void OnDestroyFortress()
    {
        if (m_FortressView != null)
            m_FortressView.Dispose();
        // Nulled after disposal, so a second call finds nothing and does nothing.
        m_FortressView = null;
    }
}
