// Stand-in of the Unity engine (UnityEngine): the legacy particles (ParticleEmitter, ParticleAnimator, ParticleRenderer). Keeps and moves particles, draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Particle
    {
        public Vector3 position { get; set; }
        public Vector3 velocity { get; set; }
        public float energy { get; set; }
        public float startEnergy { get; set; }
        public float size { get; set; }
        public float rotation { get; set; }
        public float angularVelocity { get; set; }
        public Color color { get; set; }
    }

    public class ParticleEmitter : Component
    {
        // Its own generator, so that emission does not disturb the game's UnityEngine.Random sequence.
        static System.Random rng = new System.Random(12345);
        internal static void Reseed(int seed) { rng = new System.Random(seed); }
        readonly List<Particle> list = new List<Particle>();
        float pending;
        bool hadParticles;

        public bool enabled { get; set; } = true;
        public bool emit { get; set; } = true;
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        public float minEnergy { get; set; } = 3f;
        public float maxEnergy { get; set; } = 3f;
        public float minEmission { get; set; } = 50f;
        public float maxEmission { get; set; } = 50f;
        public Vector3 localVelocity { get; set; }
        public Vector3 rndVelocity { get; set; }

        public int particleCount { get { return list.Count; } }
        public Particle[] particles
        {
            get { return list.ToArray(); }
            set { list.Clear(); if (value != null) list.AddRange(value); }
        }

        static float Between(float a, float b) { return a + (float)rng.NextDouble() * (b - a); }

        // A random number of particles between minEmission and maxEmission.
        public void Emit() { Emit((int)System.Math.Round(Between(minEmission, maxEmission))); }

        public void Emit(int count)
        {
            Transform t = transform;
            for (int i = 0; i < count; i++)
            {
                Vector3 r = rndVelocity;
                Vector3 v = t.rotation * localVelocity
                    + new Vector3(Between(-0.5f, 0.5f) * r.x, Between(-0.5f, 0.5f) * r.y, Between(-0.5f, 0.5f) * r.z);
                float e = Between(minEnergy, maxEnergy);
                Emit(t.position, v, Between(minSize, maxSize), e, Color.white, 0f, 0f);
            }
        }

        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color, float rotation, float angularVelocity)
        {
            list.Add(new Particle { position = pos, velocity = velocity, size = size, energy = energy, startEnergy = energy, color = color, rotation = rotation, angularVelocity = angularVelocity });
            hadParticles = true;
        }

        public void ClearParticles() { list.Clear(); pending = 0f; }

        // Advances the particles by deltaTime: emission (when emit is on), motion, ageing and the animator's force; an animator's autodestruct applies.
        public void Simulate(float deltaTime)
        {
            if (deltaTime <= 0f) return;
            var animator = GetComponent<ParticleAnimator>();
            Vector3 force = animator != null ? animator.force : Vector3.zero;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Particle p = list[i];
                p.energy -= deltaTime;
                if (p.energy <= 0f) { list.RemoveAt(i); continue; }
                p.velocity = p.velocity + force * deltaTime;
                p.position = p.position + p.velocity * deltaTime;
                p.rotation += p.angularVelocity * deltaTime;
                list[i] = p;
            }
            if (emit)
            {
                pending += Between(minEmission, maxEmission) * deltaTime;
                int n = (int)pending;
                pending -= n;
                if (n > 0) Emit(n);
            }
            if (animator != null && animator.autodestruct && hadParticles && list.Count == 0) Destroy(gameObject);
        }

        // Called by the frame loop each frame for emitters on active objects.
        internal void Step(float dt) { if (enabled) Simulate(dt); }
    }

    public class ParticleAnimator : Component
    {
        public bool autodestruct { get; set; }
        /// <summary>
        /// Simulate never reads doesAnimateColor or colorAnimation, so particles keep the colour
        /// they were emitted with; Unity's ParticleAnimator blends each particle's colour through
        /// colorAnimation over its life.
        /// </summary>
        public bool doesAnimateColor { get; set; } = true;
        public Color[] colorAnimation { get; set; } = { Color.white, Color.white, Color.white, Color.white, Color.white };
        public Vector3 force { get; set; }
    }

    public class ParticleRenderer : Renderer { }
}
