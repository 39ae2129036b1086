// Stand-in for HockeyApp's Android crash reporting component: while enabled it keeps the
// exceptions that the game logs in a local file (see CrashLog); nothing leaves the machine.
using UnityEngine;

public class HockeyAppAndroid : MonoBehaviour
{
	public string appID;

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
