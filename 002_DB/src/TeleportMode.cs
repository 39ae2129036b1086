/// <summary>
/// How the kingdom map places the player's city or the alliance's fortress: dragging the city,
/// teleporting it with an item (advanced, to the alliance, or the beginner's), or placing a
/// fortress.
/// </summary>
public enum TeleportMode
{
	DRAG,
	ADVANCE_TELEPORT,
	ALLIANCE_TELEPORT,
	BEGINNER_TELEPORT,
	PLACE_FORTRESS,
}
