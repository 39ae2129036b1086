/// <summary>
/// How a player stands to the local player: the player, an ally in the same alliance, or an enemy.
/// </summary>
public enum Faction
{
	Self,
	Ally,
	Enemy,
}
