// Stand-in for the FingerGestures library's ContinuousGesturePhase: where a drag is in its course.
public enum ContinuousGesturePhase
{
	None,
	Started,
	Updated,
	Ended
}
