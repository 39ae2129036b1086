/// <summary>
/// One row of the hero's equipment config table (looked up by its string id, e.g.
/// "EQUIP_BOOTS_SCOUT_White"). InvalidID is the equipment id of an empty slot, which has no row.
/// </summary>
public class Hero_EquipmentData
{
	public const int InvalidID = 0;

	public int internalId;

	[Config(Name = "id")]
	public string ID;
}
