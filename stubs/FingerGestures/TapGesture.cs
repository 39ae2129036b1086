// Stand-in for the FingerGestures library's TapGesture: a tap at a screen position.
using UnityEngine;

public class TapGesture
{
	public Vector2 Position { get; set; }
}
