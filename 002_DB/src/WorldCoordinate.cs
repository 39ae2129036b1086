/// <summary>
/// A tile's place on the whole world map, across kingdoms: X and Y count tiles from the world's
/// origin.
/// </summary>
public struct WorldCoordinate
{
	public int X;
	public int Y;

	public WorldCoordinate(int x, int y)
	{
		X = x;
		Y = y;
	}

	public static float DistanceSquared(WorldCoordinate a, WorldCoordinate b)
	{
		float dx = a.X - b.X;
		float dy = a.Y - b.Y;
		return dx * dx + dy * dy;
	}
}
