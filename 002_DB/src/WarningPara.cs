/// <summary>
/// Holds one title identifier string as a parameter object.
/// </summary>
public class WarningPara
{
	public string titleId;
}
