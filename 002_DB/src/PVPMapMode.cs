/// <summary>
/// What a tap on the kingdom map does: select a tile, or place the city or fortress being
/// teleported.
/// </summary>
public enum PVPMapMode
{
	Normal,
	Teleport,
}
