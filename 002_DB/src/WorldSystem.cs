using UnityEngine;
using UI;

/// <summary>
/// The world map above the kingdoms. Create makes the one system object; EnterWorldSystem loads
/// the map on first entry, shows it and switches the public HUD to its world part.
/// </summary>
public class WorldSystem : MonoBehaviour
{
	public const string worldMapPath = "Prefab/World/WorldMap";

	private static WorldSystem _instance;
	private GameObject _map;

	public static WorldSystem Create()
	{
		if (_instance == null)
		{
			GameObject obj = new GameObject("WorldSystem");
			_instance = obj.AddComponent<WorldSystem>();
		}
		return _instance;
	}

	public void EnterWorldSystem()
	{
		if (null == _map)
		{
			_map = UnityEngine.Object.Instantiate(AssetManager.Instance.HandyLoad(worldMapPath, null)) as GameObject;
			_map.transform.parent = transform;
		}
		gameObject.SetActive(true);
		UIManager.inst.publicHUD.SwitchToPart(GAME_LOCATION.WORLD);
		GameEngine.Instance.GameModeReady();
	}
}
