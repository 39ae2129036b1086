/*
 * Registers the setVipState and setVipXp commands with the debug console, each with a usage
 * string, and points them at the static handlers in this class.
 */
using UnityEngine;

public class PlayerConsoleCommands
{
	public PlayerConsoleCommands()
	{}
	
	public static void RegisterCommands()
	{
		DebugConsole.Instance.AddToCommandDictionary("setVipState", SetVipStatus, "usage: setVipState <true|false>");
		DebugConsole.Instance.AddToCommandDictionary("setVipXp", SetVipXP, "usage: setVipXp <amount>");
	}
	
	public static void SetVipStatus(string[] state)
	{
	}
	
	private static void ApplyVIPTime(int st, int et)
	{
	}
	
	public static void SetVipXP(string[] amount)
	{}
}
