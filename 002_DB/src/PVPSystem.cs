using UnityEngine;
using UI;

/// <summary>
/// The kingdom map mode. The map is loaded on the first Init; Show and Hide switch it, its camera
/// and the public HUD's kingdom part on and off, as CitadelSystem does for the city.
/// </summary>
public class PVPSystem : MonoBehaviour
{
	public const string mapPath = "Prefab/Kingdom/PVPMap";

	[Tooltip("The highlight shown on the selected tile")]
	public GameObject TileHight;

	private PVPMap _map;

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

	public void Init()
	{
		if (null == _map)
		{
			PVPMap.RegisterRouteMapping();
			GameObject go = UnityEngine.Object.Instantiate(AssetManager.Instance.HandyLoad(mapPath, null)) as GameObject;
			_map = go.GetComponent<PVPMap>();
			_map.InitData();
			_map.InitCamera();
		}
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
