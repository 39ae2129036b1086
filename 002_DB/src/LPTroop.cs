/// <summary>
/// A link to one of the player's marches on the kingdom map.
/// </summary>
public class LPTroop
{
	public long marchId;
}
