/// <summary>
/// The build rules shared by the city's build screens.
/// </summary>
public class BuildDlg
{
	/// <summary>
	/// Whether the player meets every requirement of a building kind's level: each required
	/// building at its level and each required shop item in its count. A level missing from the
	/// config (past the last one) is never met; a requirement of 0 or less is unused.
	/// </summary>
	public static bool IsRequirementsOk(string type, int level)
	{
		BuildingInfo info = ConfigManager.inst.DB_Building.GetData(type, level);
		if (info == null)
		{
			return false;
		}
		return IsMet(info.Requirement_ID_1, info.Requirement_Value_1)
			&& IsMet(info.Requirement_ID_2, info.Requirement_Value_2)
			&& IsMet(info.Requirement_ID_3, info.Requirement_Value_3)
			&& IsMet(info.Requirement_ID_4, info.Requirement_Value_4);
	}

	private static bool IsMet(string id, int value)
	{
		if (value <= 0)
		{
			return true;
		}
		int internalId;
		if (!int.TryParse(id, out internalId))
		{
			return false;
		}
		ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(internalId);
		if (shopInfo != null)
		{
			return ItemBag.Instance.GetItemCount(shopInfo.Item_InternalId) >= value;
		}
		BuildingInfo required = ConfigManager.inst.DB_Building.GetData(internalId);
		if (required == null)
		{
			return false;
		}
		return CityManager.inst.GetHighestBuildingLevelFor(required.Building_Type) >= value;
	}
}
