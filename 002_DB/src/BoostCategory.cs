/// <summary>
/// The boost menu's groups, the "category" column of the boosts table.
/// </summary>
public enum BoostCategory
{
	none,
	general,
	economy,
	battle
}
