// Stand-in for the FingerGestures library's DragRecognizer: a component that sends "OnDrag" with a
// DragGesture to its object for a finger that the global filter accepts: Started once it has moved
// farther than MoveTolerance pixels, Updated each frame that it moves, Ended when it lifts.
using UnityEngine;

public class DragRecognizer : MonoBehaviour
{
	public float MoveTolerance = 20f;

	readonly bool[] dragging = new bool[FingerGestures.MaxFingers];

	void Update()
	{
		foreach (FingerGestures.Finger finger in FingerGestures.Fingers)
		{
			DragGesture gesture = new DragGesture();
			gesture.Position = finger.Position;
			gesture.DeltaMove = finger.Position - finger.PreviousPosition;
			if (dragging[finger.Index])
			{
				if (!finger.IsDown)
				{
					dragging[finger.Index] = false;
					gesture.Phase = ContinuousGesturePhase.Ended;
				}
				else if (gesture.DeltaMove != Vector2.zero)
					gesture.Phase = ContinuousGesturePhase.Updated;
				else
					continue;
			}
			else if (finger.IsDown && Vector2.Distance(finger.StartPosition, finger.Position) > MoveTolerance && FingerGestures.Accepts(finger))
			{
				dragging[finger.Index] = true;
				gesture.Phase = ContinuousGesturePhase.Started;
			}
			else
				continue;
			SendMessage("OnDrag", gesture, SendMessageOptions.DontRequireReceiver);
		}
	}
}
