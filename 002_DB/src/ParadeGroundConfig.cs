using UnityEngine;

/// <summary>
/// The layout of a parade ground block: the two axes of the city's diamond grid that its columns
/// and rows follow (each a unit of slot length; a block spans 100 of them), and the columns (x) by
/// rows (y) of troop sprites each troop type gets.
/// </summary>
public static class ParadeGroundConfig
{
	public static readonly Vector3 FORMATION_DIR_X = new Vector3(1f, -0.5f, 0f);
	public static readonly Vector3 FORMATION_DIR_Y = new Vector3(1f, 0.5f, 0f);

	public static readonly Vector2 FORMATION_INFANTRY_RANGED_ARTYCLOSE_TROOPS = new Vector2(5, 4);
	public static readonly Vector2 FORMATION_CAVARLY_TROOPS = new Vector2(4, 3);
	public static readonly Vector2 FORMATION_ARTYFAR = new Vector2(3, 2);
}
