using System;
using System.Collections.Generic;

/// <summary>
/// The skill effects playing in battle views, each known by how it stops: a player adds itself
/// when it starts and removes itself when it ends. StopAll stops each of them at once, as when the
/// game restarts.
/// </summary>
public class SkillEffectManager
{
	private static SkillEffectManager _instance;

	private List<Action<bool>> _playing = new List<Action<bool>>();

	public static SkillEffectManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SkillEffectManager();
			}
			return _instance;
		}
	}

	public void Add(Action<bool> stop)
	{
		_playing.Add(stop);
	}

	public void Remove(Action<bool> stop)
	{
		_playing.Remove(stop);
	}

	public void StopAll(bool clear)
	{
		Action<bool>[] playing = _playing.ToArray();
		_playing.Clear();
		foreach (Action<bool> stop in playing)
		{
			stop(clear);
		}
	}
}
