using System;
using UnityEngine;

/// <summary>
/// The server's clock as the client knows it. Every answer of the server carries its time, and
/// SetServerTime takes it; between two answers the clock runs on with the engine's real time since
/// startup. Until the first answer it starts from the device's clock.
/// </summary>
public class NetServerTime
{
	private static NetServerTime _instance;

	public static NetServerTime inst
	{
		get
		{
			if (_instance == null)
			{
				_instance = new NetServerTime();
			}
			return _instance;
		}
	}

	private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private double _serverTime;
	private float _localTime;

	public NetServerTime()
	{
		SetServerTime((DateTime.UtcNow - Epoch).TotalSeconds);
	}

	/// <summary>
	/// Takes the server's time in seconds, with the fraction. The engine's time of this call is kept
	/// so that UpdateTime runs on from it.
	/// </summary>
	public void SetServerTime(double time)
	{
		_serverTime = time;
		_localTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// The server's time now, in seconds with the fraction.
	/// </summary>
	public double UpdateTime
	{
		get { return _serverTime + (Time.realtimeSinceStartup - _localTime); }
	}

	/// <summary>
	/// The server's time now, in whole seconds.
	/// </summary>
	public int ServerTimestamp
	{
		get { return (int)UpdateTime; }
	}

	/// <summary>
	/// True when the given time in seconds falls on the server's current day (UTC).
	/// </summary>
	public bool IsToday(long timestamp)
	{
		return Epoch.AddSeconds(timestamp).Date == Epoch.AddSeconds(ServerTimestamp).Date;
	}
}
