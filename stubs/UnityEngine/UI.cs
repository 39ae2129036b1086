// Stand-in for the Unity engine's UnityEngine.UI namespace: the game only imports it
// (BeforehandUIState.cs) and calls none of it, so this internal marker only makes it exist.
namespace UnityEngine.UI
{
	internal static class NamespaceMarker
	{
	}
}
