/// <summary>
/// The hero's equipment slots, valued as the "type" column of the equipment table (equipment of
/// type N goes into slot N; 0 is no type). The names follow the equipment ids' parts
/// (EQUIP_WEAP_…, EQUIP_HELM_…, EQUIP_CHEST_…, EQUIP_GAUNTLETS_…, EQUIP_BOOTS_…).
/// </summary>
public enum HeroItemType
{
	Weapon = 1,
	Helm = 2,
	Chest = 3,
	Gauntlets = 4,
	Boots = 5,
}
