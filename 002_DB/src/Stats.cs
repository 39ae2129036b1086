/// <summary>
/// The local player's statistics, held by PlayerData from its creation.
/// </summary>
public class Stats
{
}
