// Stand-in for the Unity engine: Space, whether a Transform's move or turn is taken along its own
// axes or the world's.
namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}
}
