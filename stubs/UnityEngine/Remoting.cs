// Stand-in for the runtime that Unity shipped (Mono's class library), which held
// System.Runtime.Remoting.Messaging; TileData.cs imports it and uses none of it, so this internal
// marker only makes the namespace exist on .NET.
namespace System.Runtime.Remoting.Messaging
{
	internal static class NamespaceMarker
	{
	}
}
