/// <summary>
/// The local mail store; ClientMailStorage keeps it in SQLite.
/// </summary>
public interface IMailStorage
{
}
