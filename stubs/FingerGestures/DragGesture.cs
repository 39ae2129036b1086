// Stand-in for the FingerGestures library's DragGesture: a drag's phase, its screen position and
// how far it moved since the last report.
using UnityEngine;

public class DragGesture
{
	public ContinuousGesturePhase Phase { get; set; }

	public Vector2 Position { get; set; }

	public Vector2 DeltaMove { get; set; }
}
