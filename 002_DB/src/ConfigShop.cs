using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The gold shop rows (ShopStaticInfo), by id, internal id or the item they sell.
/// </summary>
public class ConfigShop
{
	private Dictionary<string, ShopStaticInfo> datas;
	private Dictionary<int, ShopStaticInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<ShopStaticInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public ShopStaticInfo GetShopDataByInternalId(int internalId)
	{
		ShopStaticInfo data = null;
		if (dicByUniqueId != null)
		{
			dicByUniqueId.TryGetValue(internalId, out data);
		}
		return data;
	}

	public ShopStaticInfo GetShopData(string id)
	{
		ShopStaticInfo data = null;
		if (datas != null && id != null)
		{
			datas.TryGetValue(id, out data);
		}
		return data;
	}

	/// <summary>
	/// Every shop row; none before the table is built.
	/// </summary>
	public ICollection<ShopStaticInfo> GetAllShopData()
	{
		if (dicByUniqueId == null)
		{
			return new ShopStaticInfo[0];
		}
		return dicByUniqueId.Values;
	}

	/// <summary>
	/// The shop row that sells this item; null when none does.
	/// </summary>
	public ShopStaticInfo GetShopInfoByItemInternalId(int itemInternalId)
	{
		foreach (ShopStaticInfo info in dicByUniqueId.Values)
		{
			if (info.Item_InternalId == itemInternalId)
			{
				return info;
			}
		}
		return null;
	}
}
