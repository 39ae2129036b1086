/// <summary>
/// One defending unit in a scout report's "troops" table, keyed by unit id.
/// </summary>
public class DefendTroopDetail
{
}
