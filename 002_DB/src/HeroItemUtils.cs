/// <summary>
/// Helpers of the hero's equipment screens.
/// </summary>
public static class HeroItemUtils
{
	/// <summary>
	/// The slot type's localized name, under "equipment_type_" and the type's number (as the
	/// type's icon, "icon_equipment_" and the number).
	/// </summary>
	public static string GetItemTypeName(HeroItemType type)
	{
		return Utils.XLAT("equipment_type_" + (int)type);
	}
}
