using UnityEngine;
using UI;

/// <summary>
/// The kingdom map mode. The map is loaded on the first Init, looking at the player's city; Show and
/// Hide switch it, its camera and the public HUD's kingdom part on and off, as CitadelSystem does for
/// the city, and the HUD's city button goes back to the city.
/// </summary>
public class PVPSystem : MonoBehaviour
{
	public const string mapPath = "Prefab/Kingdom/PVPMap";
	public const string pathPlayerPath = "Prefab/Kingdom/MARCH_PATH_PLAYER";
	public const string pathEnemyPath = "Prefab/Kingdom/MARCH_PATH_ENEMY";
	public const string pathAllyPath = "Prefab/Kingdom/MARCH_PATH_ALLY";
	public const string tileHighlightPath = "Prefab/Kingdom/TILE_HIGHLIGHT";

	[Tooltip("The highlight shown on the selected tile")]
	public GameObject TileHight;

	[Tooltip("The route line of the player's and the alliance's own marches")]
	public GameObject PathPlayer;

	[Tooltip("The route line of marches aimed at the player or the alliance")]
	public GameObject PathEnemy;

	[Tooltip("The route line of every other march")]
	public GameObject PathAlly;

	private PVPMap _map;

	private Troops.TroopViewPool _troopViewManager;

	//static instance
	private static PVPSystem _singleton = null;

	public static PVPSystem inst
	{
		get
		{
			// If no instance is assigned, a new GameObject carrying this component is created on
			// first access.
			if (_singleton == null)
			{
				GameObject obj = new GameObject();
				_singleton = obj.AddComponent<PVPSystem>();
				obj.name = "PVPSystem";
			}
			return _singleton;
		}
	}

	public PVPMap Map
	{
		get
		{
			return _map;
		}
	}

	/// <summary>
	/// Hands out the march troop views; made with the map on the first Init.
	/// </summary>
	public Troops.TroopViewPool troopViewManager
	{
		get
		{
			return _troopViewManager;
		}
	}

	public void Init()
	{
		if (null == _map)
		{
			_troopViewManager = new Troops.TroopViewPool();
			_troopViewManager.CreateTroopViews();
			PathPlayer = AssetManager.Instance.HandyLoad(pathPlayerPath, null) as GameObject;
			PathEnemy = AssetManager.Instance.HandyLoad(pathEnemyPath, null) as GameObject;
			PathAlly = AssetManager.Instance.HandyLoad(pathAllyPath, null) as GameObject;
			TileHight = AssetManager.Instance.HandyLoad(tileHighlightPath, null) as GameObject;
			PVPMap.RegisterRouteMapping();
			GameObject go = UnityEngine.Object.Instantiate(AssetManager.Instance.HandyLoad(mapPath, null)) as GameObject;
			_map = go.GetComponent<PVPMap>();
			_map.InitData();
			_map.InitCamera();
			// The map first opens on the player's city, unless a jump is already pending.
			if (PVPMap.PendingGotoRequest.K <= 0)
			{
				PVPMap.PendingGotoRequest = PlayerData.inst.playerCityData.cityLocation;
			}
			UIManager.inst.publicHUD.onCityViewBtnPressed += OnLoadCity;
		}
	}

	/// <summary>
	/// The HUD's city button: the city loads behind the cloud cover, as the kingdom map does.
	/// </summary>
	private void OnLoadCity()
	{
		UIManager.inst.cloud.CoverCloud(delegate
		{
			GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.CityMode;
		});
	}

	/// <summary>
	/// True once Init has loaded the map.
	/// </summary>
	public bool IsReady
	{
		get
		{
			return _map != null;
		}
	}

	/// <summary>
	/// Plays the event on the view of the tile at the location, or of the tile it belongs to.
	/// </summary>
	public void TriggerEvent(PVPEventType eventType, Coordinate location)
	{
		TileData tile = PVPMapData.Instance.GetReferenceAt(location);
		if (tile != null)
			tile.TriggerEvent(eventType);
	}

	/// <summary>
	/// Opens the march dialog that sends troops into the fortress on the tile selected on the map.
	/// </summary>
	public void ReinforceCurTile()
	{
		TileData tile = _map != null ? _map.SelectedTile : null;
		if (tile == null)
		{
			return;
		}
		MarchAllocDlg.Parameter param = new MarchAllocDlg.Parameter();
		param.marchType = MarchAllocDlg.MarchType.fortressReinforce;
		param.location = tile.Location;
		UIManager.inst.OpenDlg("MarchAllocDlg_Dragon", param, true, true, true);
	}

	public void Show()
	{
		this.gameObject.SetActive(true);
		_map.gameObject.SetActive(true);
		UIManager.inst.tileCamera.gameObject.SetActive(true);
		UIManager.inst.publicHUD.SwitchToPart(GAME_LOCATION.KINGDOM);
	}

	public void Hide()
	{
		if (null == _map)
		{
			return;
		}
		this.gameObject.SetActive(false);
		_map.gameObject.SetActive(false);
		UIManager.inst.tileCamera.gameObject.SetActive(false);
	}
}
