/// <summary>
/// What happens on a kingdom map tile that its view shows: an attack on it, or its death.
/// </summary>
public enum PVPEventType
{
	Attack,
	Death,
}
