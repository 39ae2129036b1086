using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the game's errors and exceptions, with their stack, in a log file under the persistent
/// data path, so a crash can be looked at after the game closed. Other log types are not kept.
/// </summary>
public static class LogPipeline
{
	private const string FileName = "error.log";

	private static string FilePath
	{
		get
		{
			return Path.Combine(Application.persistentDataPath, FileName);
		}
	}

	public static void Log(string logString, string stackTrace, LogType type)
	{
		if (type != LogType.Error && type != LogType.Exception)
		{
			return;
		}
		File.AppendAllText(FilePath, string.Format("{0:u} {1} {2}\n{3}\n", DateTime.UtcNow, type, logString, stackTrace));
	}
}
