// Stand-in for the Unity engine: Rigidbody, a body for the physics engine. Nothing is simulated; it
// keeps whether physics moves it and whether gravity pulls it.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }

		public bool useGravity { get; set; } = true;
	}
}
