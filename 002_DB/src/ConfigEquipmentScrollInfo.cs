/// <summary>
/// Holds one equipment scroll row and derives its icons from the equipment row that equipmenID
/// names. The image goes one step further, through that equipment row to the item config.
/// </summary>
public class ConfigEquipmentScrollInfo
{
	public int internalId;
	
	[Config(Name = "id")]
	public string ID;
	[Config(Name = "item_id")]
	public int itemID;
	[Config(Name = "equipment_id")]
	public int equipmenID;
	[Config(Name = "level")]
	public int level;
	[Config(Name = "quality")]
	public int quality;
	[Config(Name = "tendency")]
	public int tendency;
	[Config(Name = "sell_wood")]
	public int sellWood;
	[Config(Name = "forge_duration")]
	public int forgeDuration;
	[Config(Name = "Materials", CustomParse = true, CustomType = typeof(Materials))]
	public Materials Materials;
	[Config(Name = "steel_value")]
	public int steel;
    
	/// <summary>
	/// Equipment type 2 gives "Texture/Equipment/icon_equipment_2". An unknown equipmenID throws
	/// KeyNotFoundException from GetData.
	/// </summary>
	public string EquipmentTypeImagePath
	{
		get
		{
			ConfigEquipmentMainInfo equipmentMainData = ConfigManager.inst.DB_EquipmentMain.GetData(equipmenID);
			return "Texture/Equipment/icon_equipment_" + equipmentMainData.type;
		}
	}
	
	/// <summary>
	/// Resolves through two tables: scroll to equipment main, then equipment main to item.
	/// </summary>
	public string ImagePath
	{
		get
		{
			ConfigEquipmentMainInfo equipmentMainData = ConfigManager.inst.DB_EquipmentMain.GetData(equipmenID);
			return equipmentMainData.ImagePath;
		}
	}
	
	/// <summary>
	/// Builds the frame path from this scroll's own quality, not from the equipment row's quality.
	/// </summary>
	public string QualityImagePath
	{
		get
		{
			return "Texture/Equipment/frame_equipment_" + quality;
		}
	}
}
