/// <summary>
/// Where the player is, for the public HUD's parts: the city, the kingdom map, the world map, the
/// mini-map, or between two of them while loading.
/// </summary>
public enum GAME_LOCATION
{
	CITY,
	KINGDOM,
	WORLD,
	MINI_MAP,
	LOADING,
}
