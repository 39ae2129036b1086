/// <summary>
/// A link to a tile of the kingdom map.
/// </summary>
public class LPTile
{
	public int k;
	public int x;
	public int y;
}
