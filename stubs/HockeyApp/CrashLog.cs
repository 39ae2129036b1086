// Part of the HockeyApp stand-in: where its components keep crash reports, a local file
// (crash-reports.log under Application.persistentDataPath) in place of the service's upload.
using System;
using System.IO;
using UnityEngine;

internal static class CrashLog
{
	/// <summary>Appends an exception report; other log messages are not crashes and are not kept.</summary>
	public static void Record(string appID, string condition, string stackTrace, LogType type)
	{
		if (type != LogType.Exception)
			return;
		string path = Path.Combine(Application.persistentDataPath, "crash-reports.log");
		File.AppendAllText(path, DateTime.UtcNow.ToString("o") + " [" + appID + "] " + condition + Environment.NewLine + stackTrace + Environment.NewLine);
	}
}
