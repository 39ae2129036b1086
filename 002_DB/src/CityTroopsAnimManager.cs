using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Troops walking in the city from the building that trained them to the parade ground. While they
/// walk, cityTroops counts them by type, so the parade ground leaves them out; on arrival they are
/// taken off the count and onTroopArraived adds them to the parade ground.
/// </summary>
public class CityTroopsAnimManager : MonoBehaviour
{
	private static CityTroopsAnimManager _instance;

	[Tooltip("The waypoints the troops follow, in order of their children")]
	public Transform cityPath;

	[Tooltip("Where the troops reach the parade ground")]
	public Transform endPoint;

	public Dictionary<TroopType, int> cityTroops = new Dictionary<TroopType, int>();

	public event Action<TroopType, int> onTroopArraived;

	private List<CityTroopsAnimControler> _walking = new List<CityTroopsAnimControler>();

	public static CityTroopsAnimManager inst
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// The troops walk from start through the path's waypoints to end.
	/// </summary>
	public void SendTroops(Transform path, Vector3 start, Vector3 end, CityTroopsAnimControler.Parameter param)
	{
		List<Vector3> points = new List<Vector3>();
		points.Add(start);
		if (path != null)
		{
			for (int i = 0; i < path.childCount; i++)
			{
				points.Add(path.GetChild(i).position);
			}
		}
		points.Add(end);

		int count;
		cityTroops.TryGetValue(param.troopType, out count);
		cityTroops[param.troopType] = count + param.troopsCount;

		GameObject go = new GameObject("Troops_" + param.troopType);
		go.transform.parent = transform;
		CityTroopsAnimControler controler = go.AddComponent<CityTroopsAnimControler>();
		_walking.Add(controler);
		controler.Walk(points, param, OnArrived);
	}

	private void OnArrived(CityTroopsAnimControler controler)
	{
		_walking.Remove(controler);
		CityTroopsAnimControler.Parameter param = controler.param;
		cityTroops[param.troopType] -= param.troopsCount;
		Destroy(controler.gameObject);
		if (onTroopArraived != null)
		{
			onTroopArraived(param.troopType, param.troopsCount);
		}
	}

	/// <summary>
	/// The walking troops are removed without arriving.
	/// </summary>
	public void ClearTroops()
	{
		foreach (CityTroopsAnimControler controler in _walking)
		{
			Destroy(controler.gameObject);
		}
		_walking.Clear();
		cityTroops.Clear();
	}
}
