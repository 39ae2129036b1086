// Stand-in for the ArabicSupport library's namespace: the game only imports it (DebugMenu.cs) and
// calls none of it, so the namespace holds no public type; this internal marker only makes it exist.
namespace ArabicSupport
{
	internal static class NamespaceMarker
	{
	}
}
