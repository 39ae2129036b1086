using UnityEngine;

/// <summary>
/// Attache this script to Export example Scene Container
/// </summary>
public class UIPrefabExportConfig : MonoBehaviour
{
	/// <summary>
	/// Export path
	/// </summary>
	public string exportPath = "Assets";

	/// <summary>
	/// Editor scene name.
	/// </summary>
	public string editorScenePath = string.Empty;
}
