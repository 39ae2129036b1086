/*
 * Fund tab of the alliance store. Show builds one AllianceStoreFundItem row per entry in the
 * alliance shop config, sorts the rows by required alliance level, shows the alliance fund, and
 * subscribes to alliance and alliance store changes so the rows and the fund label refresh. Hide
 * destroys the rows and removes those subscriptions; each Show adds the handlers again, so it
 * needs a matching Hide.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

public class AllianceStoreFundPanel : MonoBehaviour
{
	public UILabel m_Fund;
	public UIScrollView m_ScrollView;
	public UIGrid m_Grid;
	public GameObject m_ItemPrefab;
	public UITexture m_FundIcon;
	private Dictionary<int, AllianceStoreFundItem> m_ItemDict = new Dictionary<int, AllianceStoreFundItem>();
	
	public void Show()
	{
		gameObject.SetActive(true);
		UpdateData();
		UpdateFund();
		BuilderFactory.Instance.HandyBuild(m_FundIcon, "Texture/Alliance/alliance_fund");
		
		DB.DBManager.inst.DB_Alliance.onDataChanged += OnAllianceDataChanged;
		DB.DBManager.inst.DB_AllianceStore.onDataChanged += OnAllianceStoreChanged;
	}

	private void OnAllianceStoreChanged(AllianceStoreDataKey dataKey)
	{
		// Any store change refreshes every row, since each row reads the current fund and level
		// itself.
		if (PlayerData.inst == null || PlayerData.inst.allianceData == null)
			return;
		foreach(var kvp in m_ItemDict)
		{
			var itemRender = kvp.Value;
			itemRender.UpdateUI();
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		ClearData();

		DB.DBManager.inst.DB_Alliance.onDataChanged -= OnAllianceDataChanged;
		DB.DBManager.inst.DB_AllianceStore.onDataChanged -= OnAllianceStoreChanged;
	}
	
	private void UpdateData()
	{
		ClearData();
		int count = ConfigManager.inst.DB_AllianceShop.GetAllianceShopInfoCount();
		for(int i = 0; i < count; i++)
		{
			AllianceShopInfo shopInfo = ConfigManager.inst.DB_AllianceShop.GetAllianceShopInfoByIndex(i);
			GameObject itemRenderer = GameObject.Instantiate(m_ItemPrefab) as GameObject;
			itemRenderer.SetActive(true);
			itemRenderer.transform.parent = m_Grid.transform;
			itemRenderer.transform.localPosition = Vector3.zero;
			itemRenderer.transform.localRotation = Quaternion.identity;
			itemRenderer.transform.localScale = Vector3.one;

			AllianceStoreFundItem item = itemRenderer.GetComponent<AllianceStoreFundItem>();
			item.SetData(shopInfo);
			// Rows are keyed by internalId; Dictionary.Add throws if two config entries share one.
			m_ItemDict.Add(shopInfo.internalId, item);
		}

		m_Grid.sorting = UIGrid.Sorting.Custom;
		m_Grid.onCustomSort = Compare;
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}

	private static int Compare(Transform x, Transform y)
	{
		AllianceStoreFundItem sx = x.GetComponent<AllianceStoreFundItem>();
		AllianceStoreFundItem sy = y.GetComponent<AllianceStoreFundItem>();
		// Ascending by required level: a level 2 item sorts before a level 5 one because 2 - 5 =
		// -3.
		return sx.ShopInfo.AllianceLevel - sy.ShopInfo.AllianceLevel;
	}
	
	private void ClearData()
	{
		foreach(var kvp in m_ItemDict)
		{
			AllianceStoreFundItem allianceStoreItem = kvp.Value;
			// Detached first because Destroy only takes effect at the end of the frame, so a grid
			// Reposition in the same frame does not count the rows being removed.
			allianceStoreItem.transform.parent = null;
			GameObject.Destroy(allianceStoreItem.gameObject);
		}
		m_ItemDict.Clear();
	}

	private void OnAllianceDataChanged(long allianceId)
	{
		// Only changes to the player's own alliance are applied, and only while its data is
		// loaded.
		if(allianceId==PlayerData.inst.allianceId && PlayerData.inst.allianceData!=null)
		{
			UpdateFund();

			foreach(var kvp in m_ItemDict)
			{
				var itemRender = kvp.Value;
				itemRender.UpdateUI();
			}
		}
	}
	
	private void UpdateFund()
	{
		if (PlayerData.inst != null && PlayerData.inst.allianceData != null)
		{
			m_Fund.text = Utils.FormatThousands(PlayerData.inst.allianceData.allianceFund.ToString());
		}
	}
}
