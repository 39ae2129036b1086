using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns copies of prefabs and takes them back into a pool per prefab, so later spawns reuse them
/// instead of instantiating again. A prefab is named either by object or by a short name that
/// AddRouteMapping ties to its path. Pooled copies wait inactive under this manager's object.
/// Components implementing IRecycle hear OnInitialize on each spawn and OnFinalize on each return.
/// </summary>
public class PrefabManager : MonoBehaviour
{
	/// <summary>
	/// Called with the spawned copy when it goes back to the pool.
	/// </summary>
	public delegate void NotifyReset(GameObject inReset);

	/// <summary>
	/// One pooled prefab and its free copies.
	/// </summary>
	public class CacheInfo
	{
		public GameObject prefab;

		internal Stack<GameObject> free = new Stack<GameObject>();
	}

	private class SpawnRequest
	{
		public GameObject prefab;

		public Transform parent;

		public Action<GameObject, object> callback;

		public object userData;
	}

	private static PrefabManager _instance;

	private Dictionary<string, string> m_Routes = new Dictionary<string, string>();

	private Dictionary<string, CacheInfo> m_NamedCaches = new Dictionary<string, CacheInfo>();

	private Dictionary<GameObject, CacheInfo> m_Caches = new Dictionary<GameObject, CacheInfo>();

	private Dictionary<GameObject, CacheInfo> m_Spawned = new Dictionary<GameObject, CacheInfo>();

	private Dictionary<GameObject, NotifyReset> m_ResetHandles = new Dictionary<GameObject, NotifyReset>();

	private List<SpawnRequest> m_Requests = new List<SpawnRequest>();

	/// <summary>
	/// Found in the scene, or made on first use on an object of its own that outlives scene loads.
	/// </summary>
	public static PrefabManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<PrefabManager>();
				if (_instance == null)
				{
					GameObject go = new GameObject("PrefabManager");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<PrefabManager>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Ties a short prefab name to its asset path; a later mapping of the same name replaces it.
	/// </summary>
	public void AddRouteMapping(string name, string path)
	{
		m_Routes[name] = path;
	}

	/// <summary>
	/// The pool of a named prefab, loading the prefab through its route on first use. Null when the
	/// name has no route or the path loads no prefab.
	/// </summary>
	public CacheInfo FindOrRemapCacheInfo(string name)
	{
		CacheInfo info;
		if (m_NamedCaches.TryGetValue(name, out info))
		{
			return info;
		}
		string path;
		if (!m_Routes.TryGetValue(name, out path))
		{
			return null;
		}
		GameObject prefab = AssetManager.Instance.HandyLoad(path, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			return null;
		}
		info = RegisterCacheInfo(prefab);
		m_NamedCaches[name] = info;
		return info;
	}

	/// <summary>
	/// Makes the object a pooled prefab, so spawns of it and their returns go through its pool. An
	/// object in the scene can serve as the prefab as well as a loaded one.
	/// </summary>
	public CacheInfo RegisterCacheInfo(GameObject prefab)
	{
		CacheInfo info;
		if (!m_Caches.TryGetValue(prefab, out info))
		{
			info = new CacheInfo();
			info.prefab = prefab;
			m_Caches[prefab] = info;
		}
		return info;
	}

	public GameObject Spawn(GameObject prefab, Transform parent, NotifyReset handle = null)
	{
		if (prefab == null)
		{
			return null;
		}
		return Take(RegisterCacheInfo(prefab), parent, handle);
	}

	/// <summary>
	/// Places the copy at the given world position and rotation after parenting it.
	/// </summary>
	public GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation, NotifyReset handle = null)
	{
		GameObject go = Spawn(prefab, parent, handle);
		if (go != null)
		{
			go.transform.position = position;
			go.transform.rotation = rotation;
		}
		return go;
	}

	/// <summary>
	/// Spawns a prefab known by its short name (see AddRouteMapping); null for an unknown name.
	/// </summary>
	public GameObject Spawn(string name, Transform parent, Vector3 position, Quaternion rotation, NotifyReset handle = null)
	{
		CacheInfo info = FindOrRemapCacheInfo(name);
		if (info == null)
		{
			Debug.LogWarning("PrefabManager: no prefab for " + name);
			return null;
		}
		GameObject go = Take(info, parent, handle);
		go.transform.position = position;
		go.transform.rotation = rotation;
		return go;
	}

	/// <summary>
	/// Spawns on the next frame and hands the copy, still inactive, to the callback with the
	/// user data; the callback decides when to show it.
	/// </summary>
	public void SpawnAsync(GameObject prefab, Transform parent, Action<GameObject, object> callback, object userData)
	{
		SpawnRequest request = new SpawnRequest();
		request.prefab = prefab;
		request.parent = parent;
		request.callback = callback;
		request.userData = userData;
		m_Requests.Add(request);
	}

	/// <summary>
	/// With recycle set, a spawned copy goes back to its pool; anything else, or any object with
	/// recycle cleared, is destroyed.
	/// </summary>
	public void Destroy(GameObject go, bool recycle = true)
	{
		if (go == null)
		{
			return;
		}
		CacheInfo info;
		if (!m_Spawned.TryGetValue(go, out info))
		{
			UnityEngine.Object.Destroy(go);
			return;
		}
		m_Spawned.Remove(go);
		NotifyReset handle;
		if (m_ResetHandles.TryGetValue(go, out handle))
		{
			m_ResetHandles.Remove(go);
			handle(go);
		}
		foreach (IRecycle recycler in go.GetComponentsInChildren<IRecycle>(true))
		{
			recycler.OnFinalize();
		}
		if (!recycle || info.prefab == null)
		{
			UnityEngine.Object.Destroy(go);
			return;
		}
		go.SetActive(false);
		go.transform.SetParent(transform, false);
		info.free.Push(go);
	}

	/// <summary>
	/// Returns the copy to its pool after the delay, in seconds of game time.
	/// </summary>
	public void Destroy(GameObject go, float delay)
	{
		if (delay <= 0f)
		{
			Destroy(go, true);
			return;
		}
		StartCoroutine(DestroyLater(go, delay));
	}

	/// <summary>
	/// Destroys every pooled copy and forgets the pools and the unanswered SpawnAsync calls. Copies
	/// still out are destroyed, not pooled, when they come back. Route mappings are kept.
	/// </summary>
	public void ClearCache()
	{
		foreach (CacheInfo info in m_Caches.Values)
		{
			foreach (GameObject go in info.free)
			{
				if (go != null)
				{
					UnityEngine.Object.Destroy(go);
				}
			}
			info.free.Clear();
			info.prefab = null;
		}
		m_Caches.Clear();
		m_NamedCaches.Clear();
		m_Requests.Clear();
	}

	private System.Collections.IEnumerator DestroyLater(GameObject go, float delay)
	{
		yield return new WaitForSeconds(delay);
		Destroy(go, true);
	}

	/// <summary>
	/// A free copy if the pool has one, otherwise a new one; active and parented either way.
	/// </summary>
	private GameObject Take(CacheInfo info, Transform parent, NotifyReset handle)
	{
		GameObject go = null;
		while (go == null && info.free.Count > 0)
		{
			go = info.free.Pop();
		}
		if (go == null)
		{
			go = UnityEngine.Object.Instantiate(info.prefab) as GameObject;
			go.name = info.prefab.name;
		}
		go.transform.SetParent(parent, false);
		go.SetActive(true);
		m_Spawned[go] = info;
		if (handle != null)
		{
			m_ResetHandles[go] = handle;
		}
		foreach (IRecycle recycler in go.GetComponentsInChildren<IRecycle>(true))
		{
			recycler.OnInitialize();
		}
		return go;
	}

	private void Update()
	{
		if (m_Requests.Count == 0)
		{
			return;
		}
		List<SpawnRequest> requests = m_Requests;
		m_Requests = new List<SpawnRequest>();
		foreach (SpawnRequest request in requests)
		{
			GameObject go = Spawn(request.prefab, request.parent, null);
			if (go != null)
			{
				go.SetActive(false);
			}
			if (request.callback != null)
			{
				request.callback(go, request.userData);
			}
		}
	}
}
