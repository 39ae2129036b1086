/*
 * Holds a single compile-time constant, Aspect, equal to 2.
 */
using UnityEngine;

public class MarchViewConstants {
	public const float Aspect = 2f;
}
