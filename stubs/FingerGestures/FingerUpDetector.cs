// Stand-in for the FingerGestures library's FingerUpDetector: a component that raises OnFingerUp in
// the frame that a finger lifts off the screen, after that frame's touches reached NGUI (a tap's click
// is handled before the lift is reported).
using System;
using UnityEngine;

public class FingerUpDetector : MonoBehaviour
{
	public event Action<FingerEvent> OnFingerUp;

	void LateUpdate()
	{
		foreach (FingerGestures.Finger finger in FingerGestures.Fingers)
		{
			if (finger.WasDown && !finger.IsDown && OnFingerUp != null)
				OnFingerUp(new FingerEvent(finger));
		}
	}
}
