/// <summary>
/// A link to the player's highest building of a kind; index picks the circle button the hint
/// points at, counted from the end (0 none).
/// </summary>
public class LPFocusBuilding
{
	public string buildingType;
	public int index;
}
