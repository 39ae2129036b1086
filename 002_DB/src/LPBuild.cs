/// <summary>
/// A link to building a kind of building on a plot of a zone (1 rural, 2 urban).
/// </summary>
public class LPBuild
{
	public int zone;
	public string buildingType;
}
