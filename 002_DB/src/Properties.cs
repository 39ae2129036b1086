/// <summary>
/// The property values (benefits) of one owner, a player or a hero, known by the owner's id.
/// </summary>
public class Properties
{
	private readonly long _ownerId;

	public Properties(long ownerId)
	{
		_ownerId = ownerId;
	}
}
