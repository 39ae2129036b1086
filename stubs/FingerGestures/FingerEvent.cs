// Stand-in for the FingerGestures library's FingerEvent: which finger an event is about, and where.
using UnityEngine;

public class FingerEvent
{
	public FingerEvent(FingerGestures.Finger finger)
	{
		Finger = finger;
		Position = finger.Position;
	}

	public FingerGestures.Finger Finger { get; private set; }

	public Vector2 Position { get; private set; }
}
