using UnityEngine;

/// <summary>
/// A visual effect that VfxManager creates, plays on a target and deletes by its guid.
/// </summary>
public interface IVfx
{
	long Guid { get; set; }

	bool IsAlive { get; }

	bool IsPlaying { get; }

	GameObject gameObject { get; }

	void Play(Transform target);

	void Play(IVfxTarget target);

	void Stop();
}
