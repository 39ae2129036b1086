/// <summary>
/// Which source of a troop's benefits a bonus panel of the barracks shows.
/// </summary>
public enum BarracksBennifitSource
{
	HERO_SKILL,
	RESEARCH,
	BUILDING,
	OTHERS
}
