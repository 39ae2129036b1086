using UnityEngine;

/// <summary>
/// A sprite of the engine's 2D sprites drawn as a mesh by the renderer on its object, in the map's
/// scene (sorted with the scene's renderers rather than by an NGUI panel).
/// </summary>
public class U2DSpriteMesh : MonoBehaviour
{
	/// <summary>
	/// The material that the object's renderer draws the sprite with.
	/// </summary>
	public Material material
	{
		get
		{
			return GetComponent<Renderer>().material;
		}
	}
}
