// Stand-in for DOTween's DG.Tweening namespace: the game only imports it (MarchActionState.cs,
// NGUIDragScale.cs) and makes no tween call, so the namespace holds no public type; this internal
// marker only makes it exist.
namespace DG.Tweening
{
	internal static class NamespaceMarker
	{
	}
}
