using UnityEngine;
using System.Collections.Generic;
using UI;

/// <summary>
/// Lists the items that give one boost (a category's boost type, e.g. the general gather speed),
/// one row an item on sale in the boosts table, so the player can use or buy one; the title is the
/// boost's name.
/// </summary>
public class BoostsItemsDlg : UI.Dialog
{
	public class BoostListDialogParameter : UI.Dialog.DialogParameter
	{
		public BoostCategory Type;
		public BoostType SubType;
	}

	public UILabel title;
	public UIScrollView scroll;
	public GameObject itemRoot;
	public UIGrid grid;
	public ShortCutItemRenderer itemPrefab;

	GameObjectPool pools = new GameObjectPool();
	List<ShortCutItemRenderer> lists = new List<ShortCutItemRenderer>();
	bool init;

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		if (!init)
		{
			init = true;
			pools.Initialize(itemPrefab.gameObject, itemRoot);
		}
		BoostListDialogParameter param = orgParam as BoostListDialogParameter;
		UpdateUI(param.Type, param.SubType);
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		Clear();
	}

	void UpdateUI(BoostCategory category, BoostType type)
	{
		Clear();
		title.text = string.Empty;
		List<BoostStaticInfo> infos = BoostManager.Instance.GetBoostStaticInfoByCategory(category);
		for (int i = 0; i < infos.Count; i++)
		{
			if (infos[i].Type != type)
			{
				continue;
			}
			title.text = infos[i].Loc_Name;
			GameObject itemGo = pools.AddChild(grid.gameObject);
			NGUITools.SetActive(itemGo, true);
			ShortCutItemRenderer item = itemGo.GetComponent<ShortCutItemRenderer>();
			item.SetItemData(infos[i].Item_InternalId);
			lists.Add(item);
		}
		grid.Reposition();
		scroll.ResetPosition();
	}

	void Clear()
	{
		for (int i = 0; i < lists.Count; i++)
		{
			lists[i].Dispose();
			pools.Release(lists[i].gameObject);
		}
		lists.Clear();
	}
}
