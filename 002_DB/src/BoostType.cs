/// <summary>
/// What a boost raises, the "type" column of the boosts table.
/// </summary>
public enum BoostType
{
	gatherspeed,
	peaceshield,
	antiscout,
	marchsize
}
