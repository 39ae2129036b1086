using UnityEngine;
using DB;

/// <summary>
/// The target of a war entry shown as its map tile: a player's stronghold at its level, an
/// alliance fortress or a boss camp. The tile sits under this slot on layerIndex, so the camera
/// of a small viewport can draw it while the slot itself stays on the UI layer.
/// </summary>
public class AllianceWar_TargetSlot : MonoBehaviour
{
	public const string FORTRESS_TILE = "tiles_alliance_fortress";
	public const string BOSS_TILE = "tiles_gve_camp";

	private GameObject _tile;
	private int _layerIndex;

	/// <summary>
	/// Set before or after the tile: the tile shown now moves to the layer, and later ones are
	/// made on it.
	/// </summary>
	public int layerIndex
	{
		get
		{
			return _layerIndex;
		}
		set
		{
			_layerIndex = value;
			if (_tile != null)
			{
				Utils.SetLayer(_tile, _layerIndex);
			}
		}
	}

	/// <summary>
	/// Stronghold level 1 is the first tile, and levels past the last tile show the last one. An
	/// unknown city shows nothing.
	/// </summary>
	public void SetCity(long cityId)
	{
		CityData cityData = DBManager.inst.DB_City.Get(cityId);
		if (cityData == null)
		{
			ShowTile(null);
			return;
		}
		int index = Mathf.Clamp(cityData.buildings.level_stronghold - 1, 0, PVPMap.CityPrefabNames.Length - 1);
		ShowTile(PVPMap.CityPrefabNames[index]);
	}

	public void SetFortress(long fortressId)
	{
		ShowTile(DBManager.inst.DB_AllianceFortress.Get(fortressId) != null ? FORTRESS_TILE : null);
	}

	/// <summary>
	/// The camp of the rally's boss; nothing once the rally is gone.
	/// </summary>
	public void SetBoss(long rallyId)
	{
		ShowTile(DBManager.inst.DB_Rally.Get(rallyId) != null ? BOSS_TILE : null);
	}

	/// <summary>
	/// Replaces the tile shown; a null name leaves the slot empty.
	/// </summary>
	private void ShowTile(string tileName)
	{
		if (_tile != null)
		{
			Destroy(_tile);
			_tile = null;
		}
		if (tileName == null)
		{
			return;
		}
		GameObject prefab = AssetManager.Instance.HandyLoad(TileDefinition.TILE_PREFAB_PATH + tileName, null) as GameObject;
		if (prefab == null)
		{
			return;
		}
		_tile = Instantiate(prefab) as GameObject;
		_tile.name = tileName;
		_tile.transform.parent = transform;
		_tile.transform.localPosition = Vector3.zero;
		_tile.transform.localScale = Vector3.one;
		Utils.SetLayer(_tile, _layerIndex);
	}
}
