/// <summary>
/// Holds one title identifier string as a parameter object.
/// </summary>
public class LevelUpPara
{
	public string titleId;
}
