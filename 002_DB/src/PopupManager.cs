using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens PopupBase popups by their path under Prefab/UI/Popups/, each a new copy under the UI root,
/// and keeps them until they close.
/// </summary>
public class PopupManager
{
	private const string POPUP_ROOT = "Prefab/UI/Popups/";

	private static PopupManager _instance;

	private List<PopupBase> m_Popups = new List<PopupBase>();

	public static PopupManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PopupManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Returns null, with an error logged, when the path loads no view with a T at its root.
	/// </summary>
	public T Open<T>(string path) where T : PopupBase
	{
		GameObject prefab = AssetManager.Instance.HandyLoad(POPUP_ROOT + path, typeof(GameObject)) as GameObject;
		if (prefab == null || prefab.GetComponent<T>() == null)
		{
			Debug.LogError("PopupManager: no " + typeof(T).Name + " at " + POPUP_ROOT + path);
			return null;
		}
		GameObject go = NGUITools.AddChild(UI.UIManager.inst.uiRoot.gameObject, prefab);
		T popup = go.GetComponent<T>();
		m_Popups.Add(popup);
		return popup;
	}

	/// <summary>
	/// Called by PopupBase.Close.
	/// </summary>
	public void Remove(PopupBase popup)
	{
		m_Popups.Remove(popup);
	}

	/// <summary>
	/// Destroys the popups still open, without their OnClosePopup, and forgets the manager.
	/// </summary>
	public void Dispose()
	{
		foreach (PopupBase popup in m_Popups)
		{
			if (popup != null)
			{
				Object.Destroy(popup.gameObject);
			}
		}
		m_Popups.Clear();
		_instance = null;
	}
}
