/// <summary>
/// A link to raising a kind of building to a level.
/// </summary>
public class LPUpgrade
{
	public string buildingType;
	public int TarLvl;
}
