// Replacement for the in-game debug console asset: LogConsole, a window of the log sized width by
// height. Nothing is drawn; while enabled it keeps the latest messages logged
// (Application.logMessageReceived), as many as its height holds at one line each LineHeight units.
// Written from the game's calls only.
using System.Collections.Generic;
using UnityEngine;

public class LogConsole : MonoBehaviour
{
	const float LineHeight = 20f;

	public float width;
	public float height;

	readonly List<string> lines = new List<string>();

	void OnEnable()
	{
		Application.logMessageReceived += OnLog;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= OnLog;
	}

	void OnLog(string condition, string stackTrace, LogType type)
	{
		lines.Add(type + ": " + condition);
		int fit = Mathf.Max(1, (int)(height / LineHeight));
		if (lines.Count > fit)
			lines.RemoveRange(0, lines.Count - fit);
	}
}
