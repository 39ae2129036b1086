/*
 * Shows one boost category as a titled section. SetData takes a BoostContainerData, and UpdateUI
 * returns the old rows to the pool, then adds one pooled BoostMenuItem per sub-boost to the grid.
 * After the grid is repositioned, OnRepositionHandler is notified once so the owning dialog can
 * lay out its sections.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using I2.Loc;

public class BoostContainer : MonoBehaviour
{
	public BoostMenuItem itemPrefab;
	public Action<BoostCategory, BoostType> OnBoostContainerClick;
	public UILabel title;
	public Action OnRepositionHandler;

	private BoostContainerData _data;
	private BetterList<BoostMenuItem> _items = new BetterList<BoostMenuItem> ();
	bool isAdd;
	private BetterList<GameObject> lines = new BetterList<GameObject>();
	public GameObject itemRoot;
	public UIGrid grid;
	private GameObjectPool pools = new GameObjectPool();

	void Awake()
	{
	 pools.Initialize(itemPrefab.gameObject,itemRoot);
	}

	public void SetData(BoostContainerData data)
	{
		_data = data;
		UpdateUI ();
	}

	public void OnClickHandler()
	{
	}

	private void UpdateUI()
	{
		// The key is a fixed prefix followed by the category's enum name; for example,
		// BoostCategory.battle gives "boost_category_battle".
		title.text = ScriptLocalization.Get("boost_category_" + _data.Type.ToString(),false);
		Clear ();

		List<BoostStaticInfo> infos = _data.GetSubBoost ();

		//one item one line
		itemPrefab.gameObject.SetActive (true);
		int index = 0;
		foreach (var kv in infos) {
			GameObject item1 = pools.AddChild(grid.gameObject);
			BoostMenuItem Item1 = item1.AddMissingComponent<BoostMenuItem> ();
			Item1.SetBoostItem (kv, _data);
			Item1.ower = this;
			index++;
			// Only the last row hides its separator. With three infos, index reaches 1, 2 and 3,
			// and only the third row gets false.
			Item1.SetLineVisiable (index == infos.Count ? false : true);
			_items.Add (Item1);
		}
		itemPrefab.gameObject.SetActive (false);
		grid.Reposition ();

		grid.onReposition += OnRestComplete;
	}

	private void OnRestComplete()
	{
		// Removing itself makes this fire only once per UpdateUI.
		grid.onReposition -= OnRestComplete;
		if (OnRepositionHandler != null)
			OnRepositionHandler ();
	}

	public void Clear()
	{
		foreach (var kv in _items) {
			kv.gameObject.SetActive (false);
			kv.Clear ();
			pools.Release (kv.gameObject);
		}
		lines.Clear ();
		_items.Clear ();
	}
}
