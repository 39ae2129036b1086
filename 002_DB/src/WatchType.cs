/// <summary>
/// What the watchtower watches: a march coming at the city, or a rally gathering against it.
/// Entities of different kinds sort in this order.
/// </summary>
public enum WatchType
{
	March,
	Rally,
}
