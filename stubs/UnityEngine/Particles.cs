// Stand-in for the Unity engine's legacy particle emitter. Nothing is drawn: it keeps its settings
// and the particles emitted.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position { get; set; }
		public Vector3 velocity { get; set; }
		public float size { get; set; }
		public float energy { get; set; }
		public Color color { get; set; }
	}

	public class ParticleEmitter : Component
	{
		List<Particle> _particles = new List<Particle>();

		public bool emit { get; set; } = true;
		public float minSize { get; set; } = 0.1f;
		public float maxSize { get; set; } = 0.1f;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
		public float maxEnergy { get; set; } = 1f;

		// A copy in and out, as the code reads, changes and writes them back.
		public Particle[] particles
		{
			get { return _particles.ToArray(); }
			set { _particles = new List<Particle>(value); }
		}

		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color)
		{
			_particles.Add(new Particle { position = pos, velocity = velocity, size = size, energy = energy, color = color });
		}
	}
}
