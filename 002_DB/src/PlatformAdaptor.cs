using UnityEngine;

/// <summary>
/// Tells the platform host where the game's life stands: started, in game, restarting, quitting.
/// The host here is the player's console, so each step is written to the log.
/// </summary>
public static class PlatformAdaptor
{
	public static void NotifyApplicationStart()
	{
		Notify("application start");
	}

	public static void NotifyGameStart()
	{
		Notify("game start");
	}

	public static void NotifyGameRestart()
	{
		Notify("game restart");
	}

	public static void NotifyApplicationQuit()
	{
		Notify("application quit");
	}

	private static void Notify(string step)
	{
		Debug.Log("[Platform] " + step);
	}
}
