using System.Collections.Generic;

/// <summary>
/// What the kingdom touch circle shows: its mode, the tile (tile mode) or the march (troop mode) it
/// is opened on, and the buttons of its ring, filled by the opener before each Open.
/// </summary>
public class KingdomCirclePara
{
	public CircleMode mode;
	public TileData tData;
	public DB.MarchData marchData;
	public List<CityCircleBtnPara> tList = new List<CityCircleBtnPara>();
}
