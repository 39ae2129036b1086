// Stand-in for HockeyApp's iOS crash reporting component: while enabled it keeps the exceptions
// that the game logs in a local file (see CrashLog); nothing leaves the machine.
using UnityEngine;

public class HockeyAppIOS : MonoBehaviour
{
	public string appID;

	public string secret;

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
		CrashLog.Record(appID, condition, stackTrace, type);
	}
}
