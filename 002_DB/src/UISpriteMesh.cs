using UnityEngine;

/// <summary>
/// A sprite drawn as a mesh in the map's scene (sorted by its renderer's sorting layer rather than
/// by an NGUI panel): its width in pixels and its tint.
/// </summary>
public class UISpriteMesh : MonoBehaviour
{
	public int width;
	public Color color = Color.white;
}
