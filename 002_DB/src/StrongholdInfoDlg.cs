/// <summary>
/// The stronghold's information about the city's buildings; CityManager.GetBuildingLevelData
/// hands out one BuildingLevelInfo for each kind of building.
/// </summary>
public class StrongholdInfoDlg
{
	/// <summary>A kind of building: its name's localization key and the highest level the city has of it.</summary>
	public class BuildingLevelInfo
	{
		public string mName;
		public int mLevel;
	}
}
