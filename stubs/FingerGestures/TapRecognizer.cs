// Stand-in for the FingerGestures library's TapRecognizer: a component that sends "OnTap" with a
// TapGesture to its object when a finger that the global filter accepts lifts without having moved
// farther than MoveTolerance pixels.
using UnityEngine;

public class TapRecognizer : MonoBehaviour
{
	public float MoveTolerance = 20f;

	void Update()
	{
		foreach (FingerGestures.Finger finger in FingerGestures.Fingers)
		{
			if (finger.WasDown && !finger.IsDown && Vector2.Distance(finger.StartPosition, finger.Position) <= MoveTolerance && FingerGestures.Accepts(finger))
			{
				TapGesture gesture = new TapGesture();
				gesture.Position = finger.Position;
				SendMessage("OnTap", gesture, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
