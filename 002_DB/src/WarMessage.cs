using System.Collections;

/// <summary>
/// A battle or scout report (PVP battle, PVP scout, PVE battle). The report lists show its
/// target's coordinates.
/// </summary>
public class WarMessage : AbstractMailEntry
{
	/// <summary>
	/// The target's location as "K:.. X:.. Y:..". A battle report keeps it in the defender's part
	/// of the body, a scout report in the body itself. Empty while the body has no location.
	/// </summary>
	public string Cordinate()
	{
		Hashtable location = body;
		if (location != null && location.ContainsKey("defender"))
			location = location["defender"] as Hashtable;
		if (location == null || !location.ContainsKey(Coordinate.Params.LOCATION_K))
			return string.Empty;
		Coordinate coordinate = new Coordinate(
			int.Parse(location[Coordinate.Params.LOCATION_K].ToString()),
			int.Parse(location[Coordinate.Params.LOCATION_X].ToString()),
			int.Parse(location[Coordinate.Params.LOCATION_Y].ToString()));
		return coordinate.ToString();
	}
}
