using UnityEngine;
/// <summary>
/// Tile definition.  Contains the static game data for tiles 
/// </summary>
public class TileDefinition
{
	public const string TILE_PREFAB_PATH = "Prefab/Tiles/";

    /// <summary>
    /// Unique Tile ID 
	///	Used to locate the tile, this will probably come from the server 
    /// </summary>
    private long _id;

    /// <summary>
    /// Resource data item for the tile
    /// </summary>
    private GameObject _prefab;

	private string _prefabName; 

	private string _name; 

	private TileType _tileType;
	
	public long ID 
	{
		get { return _id; }
		set { _id = value; }
	}

	public GameObject Prefab 
	{
		get 
		{ 
			var info = PrefabManager.Instance.FindOrRemapCacheInfo(_prefabName);
			_prefab = info != null ? info.prefab : null;
			return _prefab; 
		}
	}

	public void UpdatePrefab()
	{
		// Maps the bare prefab name to its path under TILE_PREFAB_PATH; the mapping must exist
		// before Prefab can resolve it.
		PrefabManager.Instance.AddRouteMapping(_prefabName, TILE_PREFAB_PATH + _prefabName);
	}

	public string PrefabName
	{
		get { return _prefabName; }
		set { _prefabName = value; }
	}

	public string Name 
	{
        get { return _name; }
		set { _name = value; }
	}

    public TileType TileType
	{
        get { return _tileType; }
		set { _tileType = value; }
	}
}
