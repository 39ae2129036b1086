/*
 * Copies one sorting layer and sorting order onto the renderer of each particle system under this
 * object, and reapplies them every frame so renderers that appear later still get them.
 */
using UnityEngine;

public class ParticleSortingOrderModifier : MonoBehaviour 
{
	public string SortingLayerName = "Default";
	public int SortingOrder;
	ParticleSystem[] m_Particles;
	
	void Start ()
	{
		// Passing true also finds inactive children, but particle systems added under the object
		// after Start are never picked up.
		m_Particles = GetComponentsInChildren<ParticleSystem>(true);
	}

	void SetParticleSortingOrder()
	{
		if (m_Particles == null)
			return;
		for (int i =0, imax = m_Particles.Length; i < imax; i++)
		{
			Renderer r = m_Particles[i].GetComponent<Renderer>();
			if (r != null)
			{
				r.sortingOrder = this.SortingOrder;
				r.sortingLayerName = this.SortingLayerName;
			}
		}
	}
	
	void Update () {
	    SetParticleSortingOrder(); // needed for particle systems that are created with a delay
	}
}
