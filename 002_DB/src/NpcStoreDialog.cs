using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// The black market: the player's goods, a slot each (NpcStoreItemSlot), which the dialog asks the
/// server for as it opens (npcstore:loadGoods). A slot's buy button buys that slot's good
/// (npcstore:buyGoods, the slot numbered from 1 as the goods' table is); the refresh button asks for
/// new goods (npcstore:refreshGoods). Each answer's goods redraw the slots.
/// </summary>
public class NpcStoreDialog : Dialog
{
	public NpcStoreItemSlot slotTemplate;
	public UIGrid grid;

	private List<NpcStoreItemSlot> slots = new List<NpcStoreItemSlot>();

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		slotTemplate.gameObject.SetActive(false);
		MessageHub.inst.GetPortByAction(PortType.NPC_STORE_LOAD).SendRequest(null, OnGoodsAnswered, true);
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		ClearSlots();
		base.OnClose(orgParam);
	}

	public void OnRefreshBtnPressed()
	{
		MessageHub.inst.GetPortByAction(PortType.NPC_STORE_REFRESH).SendRequest(null, OnGoodsAnswered, true);
	}

	private void OnBuy(int index)
	{
		MessageHub.inst.GetPortByAction(PortType.NPC_STORE_BUY).SendRequest(Utils.Hash("slot", index + 1), OnGoodsAnswered, true);
	}

	private void OnGoodsAnswered(bool ret, object data)
	{
		if (ret)
		{
			UpdateUI();
		}
	}

	/// <summary>
	/// An empty slot (good 0) gets no row; the buy buttons follow the player's resources.
	/// </summary>
	private void UpdateUI()
	{
		ClearSlots();
		List<int> goods = DB.DBManager.inst.DB_Local_NpcStore.GetGoods();
		if (goods == null)
		{
			return;
		}
		for (int i = 0; i < goods.Count; i++)
		{
			if (goods[i] <= 0)
			{
				continue;
			}
			GameObject go = NGUITools.AddChild(grid.gameObject, slotTemplate.gameObject);
			go.SetActive(true);
			NpcStoreItemSlot slot = go.GetComponent<NpcStoreItemSlot>();
			slot.Setup(goods[i], i, OnBuy);
			slot.RefreshCost();
			slots.Add(slot);
		}
		grid.Reposition();
	}

	private void ClearSlots()
	{
		for (int i = 0; i < slots.Count; i++)
		{
			slots[i].gameObject.SetActive(false);
			slots[i].transform.parent = null;
			Destroy(slots[i].gameObject);
		}
		slots.Clear();
	}
}
