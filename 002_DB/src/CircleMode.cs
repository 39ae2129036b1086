/// <summary>
/// What the kingdom touch circle is opened on: a map tile, or a troop marching on the map.
/// </summary>
public enum CircleMode
{
	Tile,
	Troop
}
