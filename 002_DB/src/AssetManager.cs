using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads assets by path (under Resources, without extension) and keeps them by path. HandyLoad and
/// LoadAsync keep the asset until UnLoadAsset or Dispose; Load hands the asset out without keeping
/// it. LoadAsync answers on the next frame, in the order the calls were made.
/// </summary>
public class AssetManager : MonoBehaviour
{
	/// <summary>
	/// Whether assets come from downloaded bundles. No bundles ship with this build, so it stays
	/// false and every asset loads through Resources; CacheManager skips its bundle cache then.
	/// </summary>
	public static bool IsLoadAssetFromBundle = false;

	private class Entry
	{
		public UnityEngine.Object asset;

		/// <summary>
		/// LoadAsync calls not yet matched by an UnLoadAsset.
		/// </summary>
		public int refCount;
	}

	private class Request
	{
		public string path;

		public Action<UnityEngine.Object, bool> onFinish;
	}

	private static AssetManager _instance;

	private Dictionary<string, Entry> m_Entries = new Dictionary<string, Entry>();

	private List<Request> m_Requests = new List<Request>();

	/// <summary>
	/// Found in the scene, or made on first use on an object of its own that outlives scene loads.
	/// </summary>
	public static AssetManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<AssetManager>();
				if (_instance == null)
				{
					GameObject go = new GameObject("AssetManager");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<AssetManager>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Loads at once and keeps the asset, so later loads of the same path return the same object.
	/// A null type loads whatever sits at the path. Returns null when nothing is found.
	/// </summary>
	public UnityEngine.Object HandyLoad(string path, Type type = null)
	{
		Entry entry = GetEntry(path, type);
		return entry == null ? null : entry.asset;
	}

	/// <summary>
	/// Loads at once without keeping the asset here.
	/// </summary>
	public UnityEngine.Object Load(string path, Type type = null)
	{
		if (string.IsNullOrEmpty(path))
		{
			return null;
		}
		return Resources.Load(path, type ?? typeof(UnityEngine.Object));
	}

	/// <summary>
	/// Holds the asset for the caller until its UnLoadAsset, and calls onFinish on the next frame
	/// with the asset and whether it was found.
	/// </summary>
	public void LoadAsync(string prefabPath, Action<UnityEngine.Object, bool> onFinish, Type type = null)
	{
		Entry entry = GetEntry(prefabPath, type);
		if (entry != null)
		{
			entry.refCount++;
		}
		Request request = new Request();
		request.path = prefabPath;
		request.onFinish = onFinish;
		m_Requests.Add(request);
	}

	/// <summary>
	/// Drops one hold that LoadAsync took on the path; the asset is let go with the last one. A
	/// given onFinish that has not been answered yet is cancelled. The type is not part of the
	/// key: an asset is kept once per path.
	/// </summary>
	public void UnLoadAsset(string prefabPath, Type type = null, Action<UnityEngine.Object, bool> onFinish = null)
	{
		if (string.IsNullOrEmpty(prefabPath))
		{
			return;
		}
		if (onFinish != null)
		{
			m_Requests.RemoveAll(r => r.path == prefabPath && r.onFinish == onFinish);
		}
		Entry entry;
		if (m_Entries.TryGetValue(prefabPath, out entry))
		{
			if (entry.refCount > 0)
			{
				entry.refCount--;
			}
			if (entry.refCount == 0)
			{
				m_Entries.Remove(prefabPath);
			}
		}
	}

	/// <summary>
	/// Forgets every asset and every unanswered request, and removes the manager; the next use of
	/// Instance makes a new one.
	/// </summary>
	public void Dispose()
	{
		m_Entries.Clear();
		m_Requests.Clear();
		if (_instance == this)
		{
			_instance = null;
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// A path asked for under another type than the kept one is loaded again under the new type.
	/// </summary>
	private Entry GetEntry(string path, Type type)
	{
		if (string.IsNullOrEmpty(path))
		{
			return null;
		}
		Type wanted = type ?? typeof(UnityEngine.Object);
		Entry entry;
		if (m_Entries.TryGetValue(path, out entry) && entry.asset != null && wanted.IsInstanceOfType(entry.asset))
		{
			return entry;
		}
		UnityEngine.Object asset = Resources.Load(path, wanted);
		if (asset == null)
		{
			return null;
		}
		if (entry == null)
		{
			entry = new Entry();
			m_Entries[path] = entry;
		}
		entry.asset = asset;
		return entry;
	}

	/// <summary>
	/// Answers the requests made before this frame; a request made by a callback waits for the
	/// next frame.
	/// </summary>
	private void Update()
	{
		if (m_Requests.Count == 0)
		{
			return;
		}
		List<Request> requests = m_Requests;
		m_Requests = new List<Request>();
		foreach (Request request in requests)
		{
			Entry entry;
			m_Entries.TryGetValue(request.path, out entry);
			UnityEngine.Object asset = entry == null ? null : entry.asset;
			if (request.onFinish != null)
			{
				request.onFinish(asset, asset != null);
			}
		}
	}
}
