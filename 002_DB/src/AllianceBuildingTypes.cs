/// <summary>
/// Kinds of alliance building, the "type" column of the alliance buildings table; the alliance's
/// buildings dialog lists one kind a tab, from 0 (AllianceCityDlg's categories).
/// </summary>
public enum AllianceBuildingTypes
{
	Alliance_Fortress = 0
}
