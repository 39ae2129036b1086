// Stand-in for UnityEngine.GUIUtility: the system clipboard, kept in memory (no desktop clipboard here).
namespace UnityEngine
{
	public class GUIUtility
	{
		/// <summary>The text on the clipboard: what was last set, empty at the start.</summary>
		public static string systemCopyBuffer { get; set; } = "";
	}
}
