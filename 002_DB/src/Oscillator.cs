using System;
using UnityEngine;

/// <summary>
/// The game's clock: a hidden object that the player loop updates every frame. updateEvent is
/// raised each frame with the server time (NetServerTime.UpdateTime); secondEvent once each time
/// the server's whole second changes, with that second.
/// </summary>
public class Oscillator : MonoBehaviour
{
	private static Oscillator _instance;

	public static Oscillator Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("Oscillator");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<Oscillator>();
			}
			return _instance;
		}
	}

	public event Action<double> updateEvent;
	public event Action<int> secondEvent;

	private int _lastSecond;

	public NetServerTime ServerTime
	{
		get { return NetServerTime.inst; }
	}

	void Update()
	{
		if (updateEvent != null)
		{
			updateEvent(ServerTime.UpdateTime);
		}
		int second = ServerTime.ServerTimestamp;
		if (second != _lastSecond)
		{
			_lastSecond = second;
			if (secondEvent != null)
			{
				secondEvent(second);
			}
		}
	}

	/// <summary>
	/// Drops every listener; the clock itself goes on for those that subscribe again.
	/// </summary>
	public void Dispose()
	{
		updateEvent = null;
		secondEvent = null;
	}
}
