// Stand-in for the Unity engine: the on-screen keyboard's state. There is no on-screen keyboard; a host
// may set it to say that one is shown and where.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public static bool visible { get; set; }

		public static Rect area { get; set; }
	}
}
