using System;
using UnityEngine;

/// <summary>
/// A list slot that is filled from an argument object and animated in when it enters the list and
/// out when it is replaced.
/// </summary>
public abstract class DynamicReplaceItem : MonoBehaviour
{
	public abstract void Init(object args);

	public abstract void FlyIn(Action action = null);

	public abstract void FlyOut(Action action = null);
}
