using System;

/// <summary>
/// A tutorial step on screen; it calls onFinished when the player has done it, and the tutorial
/// then moves to the next step.
/// </summary>
public interface ITutorial
{
	Action onFinished
	{
		get;
		set;
	}
}
