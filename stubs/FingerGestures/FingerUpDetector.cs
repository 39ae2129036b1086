// Stand-in for the FingerGestures library's FingerUpDetector: a component that raises OnFingerUp in
// the frame that a finger lifts off the screen.
using System;
using UnityEngine;

public class FingerUpDetector : MonoBehaviour
{
	public event Action<FingerEvent> OnFingerUp;

	void Update()
	{
		foreach (FingerGestures.Finger finger in FingerGestures.Fingers)
		{
			if (finger.WasDown && !finger.IsDown && OnFingerUp != null)
				OnFingerUp(new FingerEvent(finger));
		}
	}
}
