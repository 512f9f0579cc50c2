// Stand-in for UnityEngine.ParticleSystem: a particle array that ages and moves each frame (no drawing), Emit,
// GetParticles/SetParticles, Play/Pause/Clear, and the main and emission modules' values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct MinMaxCurve
    {
        public float constant;
        public MinMaxCurve(float constant) { this.constant = constant; }
        public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
    }

    [Serializable]
    public struct MinMaxGradient
    {
        public Color color;
        public MinMaxGradient(Color color) { this.color = color; }
        public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
    }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : MonoBehaviour
    {
        [SerializeField] internal int m_MaxParticles = 1000;
        [SerializeField] internal float m_SimulationSpeed = 1f;
        [SerializeField] internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] internal MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        [SerializeField] internal MinMaxCurve m_StartSize = new MinMaxCurve(1f);
        [SerializeField] internal MinMaxCurve m_RateOverTime = new MinMaxCurve(0f);
        [SerializeField] internal bool m_PlayOnAwake = true;
        readonly List<Particle> particles = new List<Particle>();
        bool playing;
        bool paused;
        float emitDebt;

        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float rotation;
            public Color32 startColor;
            public float startSize;
            public float startLifetime;
            public float remainingLifetime;

            /// <summary>
            /// These return the start values. Unity evaluates the color and size over lifetime
            /// modules.
            /// </summary>
            public Color32 GetCurrentColor(ParticleSystem system) { return startColor; }
            public float GetCurrentSize(ParticleSystem system) { return startSize; }
        }

        public struct EmitParams
        {
            internal bool hasPosition, hasColor, hasSize;
            internal Vector3 positionValue;
            internal Color32 colorValue;
            internal float sizeValue;

            public Vector3 position { get { return positionValue; } set { positionValue = value; hasPosition = true; } }
            public Color32 startColor { get { return colorValue; } set { colorValue = value; hasColor = true; } }
            public float startSize { get { return sizeValue; } set { sizeValue = value; hasSize = true; } }
            public bool applyShapeToPosition { get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public int maxParticles { get { return system.m_MaxParticles; } set { system.m_MaxParticles = value; } }
            public float simulationSpeed { get { return system.m_SimulationSpeed; } set { system.m_SimulationSpeed = value; } }
            public MinMaxGradient startColor { get { return system.m_StartColor; } set { system.m_StartColor = value; } }
            public MinMaxCurve startLifetime { get { return system.m_StartLifetime; } set { system.m_StartLifetime = value; } }
            public MinMaxCurve startSize { get { return system.m_StartSize; } set { system.m_StartSize = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get { return system.m_RateOverTime; } set { system.m_RateOverTime = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public bool isPaused { get { return paused; } }
        public bool isPlaying { get { return playing && !paused; } }
        public int particleCount { get { return particles.Count; } }

        void Awake() { playing = m_PlayOnAwake; }

        public void Play() { playing = true; paused = false; }
        public void Pause() { paused = true; }
        /// <summary>
        /// Stop here halts Update altogether, so existing particles freeze and never age out.
        /// Unity's default Stop only ends emission, and live particles keep simulating until they
        /// die.
        /// </summary>
        public void Stop() { playing = false; }
        public void Clear() { particles.Clear(); }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++) Add(new EmitParams());
        }
        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count; i++) Add(emitParams);
        }

        void Add(EmitParams p)
        {
            if (particles.Count >= m_MaxParticles) return;
            // New particles start with zero velocity, zero rotation and, without a given position,
            // at the origin, so they never move in Update. Unity gives them the start speed and a
            // shape module position.
            particles.Add(new Particle
            {
                position = p.hasPosition ? p.positionValue : Vector3.zero,
                startColor = p.hasColor ? p.colorValue : (Color32)m_StartColor.color,
                startSize = p.hasSize ? p.sizeValue : m_StartSize.constant,
                startLifetime = m_StartLifetime.constant,
                remainingLifetime = m_StartLifetime.constant
            });
        }

        public int GetParticles(Particle[] target)
        {
            int n = Math.Min(target.Length, particles.Count);
            particles.CopyTo(0, target, 0, n);
            return n;
        }

        public void SetParticles(Particle[] source, int size)
        {
            particles.Clear();
            for (int i = 0; i < Math.Min(size, source.Length); i++)
                if (source[i].remainingLifetime > 0f) particles.Add(source[i]);
        }

        void Update()
        {
            if (!playing || paused) return;
            float dt = Time.deltaTime * m_SimulationSpeed;
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle p = particles[i];
                p.remainingLifetime -= dt;
                p.position += p.velocity * dt;
                if (p.remainingLifetime <= 0f) particles.RemoveAt(i);
                else particles[i] = p;
            }
            emitDebt += m_RateOverTime.constant * dt;
            while (emitDebt >= 1f) { emitDebt -= 1f; Add(new EmitParams()); }
        }
    }
}
