// Stand-in for the FingerGestures library's core: the state of each finger, read once a frame from
// the engine's Input touches, and the global touch filter that the gesture recognizers consult.
using UnityEngine;

public class FingerGestures
{
	/// <summary>Return true to let gestures use a finger that touched down at that position.</summary>
	public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);

	/// <summary>One finger on the screen, by its touch's fingerId.</summary>
	public class Finger
	{
		internal Finger(int index, bool isTouch)
		{
			Index = index;
			IsTouch = isTouch;
		}

		internal int Index { get; private set; }

		/// <summary>True for a finger fed by a touch (every finger here: the host feeds touches).</summary>
		public bool IsTouch { get; private set; }

		internal bool IsDown { get; set; }

		internal bool WasDown { get; set; }

		internal Vector2 Position { get; set; }

		internal Vector2 PreviousPosition { get; set; }

		internal Vector2 StartPosition { get; set; }

		// Whether the global filter let gestures use the finger when it touched down.
		internal bool Accepted { get; set; }
	}

	internal const int MaxFingers = 5;

	public static GlobalTouchFilterDelegate GlobalTouchFilter;

	static readonly Finger[] fingers = CreateFingers();
	static int updatedFrame = -1;

	static Finger[] CreateFingers()
	{
		Finger[] result = new Finger[MaxFingers];
		for (int i = 0; i < MaxFingers; i++)
			result[i] = new Finger(i, true);
		return result;
	}

	/// <summary>The finger of that index, or null when there is no such finger.</summary>
	public static Finger GetFinger(int index)
	{
		if (index < 0 || index >= MaxFingers)
			return null;
		Refresh();
		return fingers[index];
	}

	internal static Finger[] Fingers
	{
		get
		{
			Refresh();
			return fingers;
		}
	}

	/// <summary>Whether the global filter lets gestures use this finger, judged when and where it touched down.</summary>
	internal static bool Accepts(Finger finger)
	{
		return finger.Accepted;
	}

	/// <summary>Reads the frame's touches once per frame: a touch that ended or was cancelled lifts its finger.</summary>
	static void Refresh()
	{
		if (updatedFrame == Time.frameCount)
			return;
		updatedFrame = Time.frameCount;
		bool[] down = new bool[MaxFingers];
		Vector2[] position = new Vector2[MaxFingers];
		bool[] seen = new bool[MaxFingers];
		foreach (Touch touch in Input.touches)
		{
			if (touch.fingerId < 0 || touch.fingerId >= MaxFingers)
				continue;
			seen[touch.fingerId] = true;
			position[touch.fingerId] = touch.position;
			down[touch.fingerId] = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
		}
		foreach (Finger finger in fingers)
		{
			finger.WasDown = finger.IsDown;
			finger.PreviousPosition = finger.Position;
			finger.IsDown = down[finger.Index];
			if (seen[finger.Index])
				finger.Position = position[finger.Index];
			if (finger.IsDown && !finger.WasDown)
			{
				finger.StartPosition = finger.Position;
				finger.PreviousPosition = finger.Position;
				finger.Accepted = GlobalTouchFilter == null || GlobalTouchFilter(finger.Index, finger.StartPosition);
			}
		}
	}
}
