/// <summary>
/// Kinds of alliance building, the "type" column of the alliance buildings table.
/// </summary>
public enum AllianceBuildingTypes
{
	Alliance_Fortress = 1
}
