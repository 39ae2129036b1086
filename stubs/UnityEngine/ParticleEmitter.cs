// Stand-in for the Unity engine: ParticleEmitter, the legacy particle emitter. Nothing is drawn; it
// keeps whether it emits and the longest life of its particles.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;

		public bool emit { get; set; } = true;

		public float maxEnergy { get; set; } = 3f;
	}
}
