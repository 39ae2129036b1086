/// <summary>
/// A link to an idle plot of a zone, for a kind of building. The zone travels in the JSON as text
/// ("1" rural, "2" urban); Zone is the same as a number.
/// </summary>
public class LPFocusPlot
{
	public string zone;
	public string buildingType;

	public int Zone
	{
		get
		{
			int value;
			int.TryParse(zone, out value);
			return value;
		}
		set
		{
			zone = value.ToString();
		}
	}
}
