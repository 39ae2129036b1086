using UnityEngine;

/// <summary>
/// Something an effect can play on: its transform, and named dummy points on it where an effect
/// can attach.
/// </summary>
public interface IVfxTarget
{
	Transform transform { get; }

	Transform GetDummyPoint(string key);
}
