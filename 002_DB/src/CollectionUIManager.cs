/*
 * A lazily created single instance loads the prompt prefab for a type, parents and resets it under
 * a building, fills it and records it in _opened until OnClosed or Dispose drops it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the collection prompts over city buildings (trained troops, forged equipment, resources,
/// help) and keeps the open ones, so that Dispose removes them all.
/// </summary>
public class CollectionUIManager
{
	public enum CollectionType
	{
		TrainSoldier,
		CollectionRes,
	}

	private const string TrainSoldierUIPath = "Prefab/City/CollectionTrainUI";
	private const string CollectionResUIPath = "Prefab/City/CollectionResUI";

	private static CollectionUIManager _instance;

	private List<CollectionUI> _opened = new List<CollectionUI>();

	public static CollectionUIManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new CollectionUIManager();
			}
			return _instance;
		}
	}

	public void OpenCollectionUI(Transform parent, CityCircleBtnPara para, CollectionType type)
	{
		// Only TrainSoldier picks the training prefab; every other type loads the resource prefab.
		string path = type == CollectionType.TrainSoldier ? TrainSoldierUIPath : CollectionResUIPath;
		GameObject go = Object.Instantiate(AssetManager.Instance.HandyLoad(path, null)) as GameObject;
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		CollectionUI ui = go.GetComponent<CollectionUI>();
		ui.SetData(para);
		_opened.Add(ui);
	}

	public void OnClosed(CollectionUI ui)
	{
		_opened.Remove(ui);
	}

	public void Dispose()
	{
		// Iterates a copy, so closing a prompt may change _opened without breaking the loop; the
		// null check skips prompts that Unity has already destroyed.
		foreach (CollectionUI ui in _opened.ToArray())
		{
			if (ui != null)
			{
				ui.Close();
			}
		}
		_opened.Clear();
	}
}
