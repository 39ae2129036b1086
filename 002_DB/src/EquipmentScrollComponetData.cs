/// <summary>
/// Data of an EquipmentScrollComponent: a forge scroll's row and the item that holds it.
/// </summary>
public class EquipmentScrollComponetData : IComponentData
{
	public ConfigEquipmentScrollInfo scrollInfo;

	public ItemStaticInfo ItemInfo;

	public EquipmentScrollComponetData(ConfigEquipmentScrollInfo scrollInfo)
	{
		this.scrollInfo = scrollInfo;
		this.ItemInfo = ConfigManager.inst.DB_Items.GetItem(scrollInfo.itemID);
	}
}
