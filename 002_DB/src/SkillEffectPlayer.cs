using System;
using UnityEngine;

/// <summary>
/// Plays a SkillEffectData on a view: the caster's animation, the caster's effect on its model and
/// the target's effect at the target point, all started together. The effects last the data's
/// time, or until Stop when the time is negative. While it plays, the player is listed in
/// SkillEffectManager, so that StopAll stops it as well.
/// </summary>
public class SkillEffectPlayer
{
	private SkillEffectData _data;
	private long _sourceVfx = -1;
	private long _targetVfx = -1;
	private Coroutine _timer;
	private Action<bool> _stop;

	public SkillEffectPlayer()
	{
		// One delegate, so that the manager can find and remove the one it was given.
		_stop = Stop;
	}

	public void SetData(SkillEffectData data)
	{
		_data = data;
	}

	/// <summary>
	/// Stops what this player still plays, then starts the effect of its data from source towards
	/// target (a world position).
	/// </summary>
	public void Play(SpriteView source, Vector3 target)
	{
		Stop(true);
		source.PlayAnimation(_data.animation, 0f);

		Renderer model = source.MainRenderer;
		if (model != null)
		{
			IVfx vfx = VfxManager.Instance.Create(_data.sourceVfx);
			if (vfx != null)
			{
				vfx.Play(model.transform);
				if (_data.faceTarget)
				{
					vfx.gameObject.transform.LookAt(target);
				}
				_sourceVfx = vfx.Guid;
			}
		}

		IVfx targetVfx = VfxManager.Instance.Create(_data.targetVfx);
		if (targetVfx != null)
		{
			targetVfx.Play((Transform)null);
			targetVfx.gameObject.transform.position = target;
			_targetVfx = targetVfx.Guid;
		}

		SkillEffectManager.Instance.Add(_stop);
		if (_data.time >= 0f)
		{
			_timer = Utils.ExecuteInSecs(_data.time, () =>
			{
				_timer = null;
				Stop(false);
			});
		}
	}

	/// <summary>
	/// Ends the effects: with clear they are deleted at once; without, they stop playing and
	/// VfxManager sweeps them.
	/// </summary>
	public void Stop(bool clear)
	{
		SkillEffectManager.Instance.Remove(_stop);
		Utils.StopCoroutine(_timer);
		_timer = null;
		StopVfx(_sourceVfx, clear);
		StopVfx(_targetVfx, clear);
		_sourceVfx = -1;
		_targetVfx = -1;
	}

	private void StopVfx(long guid, bool clear)
	{
		if (clear)
		{
			VfxManager.Instance.Delete(guid);
			return;
		}
		IVfx vfx = VfxManager.Instance.Get(guid);
		if (vfx != null)
		{
			vfx.Stop();
		}
	}
}
