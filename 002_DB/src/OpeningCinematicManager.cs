/// <summary>
/// How the player's opening cinematic was resolved, as the server's "open_gambit" gives it at the
/// first load; the tutorial reports it with its steps.
/// </summary>
public class OpeningCinematicManager
{
	/// <summary>
	/// The server's values; None until the first load gives one.
	/// </summary>
	public enum ResolutionType
	{
		None = 0,
	}

	private static OpeningCinematicManager _instance;

	public static OpeningCinematicManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new OpeningCinematicManager();
			}
			return _instance;
		}
	}

	public ResolutionType Resolution { get; set; }
}
