/// <summary>
/// What stands on a kingdom map tile; the value is the server's "resource_type" of the tile.
/// Resource1 to Resource4 are the food, wood, ore and silver fields.
/// </summary>
public enum TileType
{
	None = 0,
	City = 1,
	Camp = 2,
	Resource1 = 3,
	Resource2 = 4,
	Resource3 = 5,
	Resource4 = 6,
	Encounter = 7,
	AllianceFortress = 8,
	GveCamp = 9,
	WonderTree = 10,
	MiniWonder = 11,
	Terrain = 12,
	StaticTerrain = 13,
	Water = 14,
	Mountain = 15,
}
