// Stand-in for ParticleScaler, the outside particle-scaling script that the game's effect prefabs
// carry: it scales the effect's particle systems (size and speed of what they emit) by particleScale,
// relative to the scale applied before, and with alsoScaleGameobject gives the effect's own transform
// that scale. A change of particleScale is applied on the next Update.
using UnityEngine;

public class ParticleScaler : MonoBehaviour
{
	public float particleScale = 1f;
	public bool alsoScaleGameobject = true;

	float appliedScale = 1f;

	void Update()
	{
		if (particleScale == appliedScale || particleScale <= 0f)
			return;
		float factor = particleScale / appliedScale;
		if (alsoScaleGameobject)
			transform.localScale = new Vector3(particleScale, particleScale, particleScale);
		foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
		{
			system.startSize *= factor;
			system.startSpeed *= factor;
		}
		appliedScale = particleScale;
	}
}
