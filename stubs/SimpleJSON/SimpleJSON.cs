// Stand-in for the SimpleJSON library's namespace: the game only imports it (HeroData.cs) and calls
// none of it, so the namespace holds no public type; this internal marker only makes it exist.
namespace SimpleJSON
{
	internal static class NamespaceMarker
	{
	}
}
