// Stand-in for Unity's UnityEngine.ParticleSystem: play state, modules and a list of particles that age and move each frame; there is no emission rate data, so only Emit makes particles; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
        }

        /// <summary>
        /// Only a constant is held here. Unity's curve and random-between modes are absent.
        /// </summary>
        public struct MinMaxCurve
        {
            float constantValue;

            public MinMaxCurve(float constant)
            {
                constantValue = constant;
            }

            public float constant
            {
                get => constantValue;
                set => constantValue = value;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float simulationSpeed
            {
                get => system.simulationSpeedValue;
                set => system.simulationSpeedValue = value;
            }

            public MinMaxCurve startLifetime
            {
                get => system.startLifetimeValue;
                set => system.startLifetimeValue = value;
            }

            /// <summary>
            /// Only stored: Step never reads it. Unity simulates relative to this transform when
            /// the simulation space is set to Custom.
            /// </summary>
            public Transform customSimulationSpace
            {
                get => system.customSpace;
                set => system.customSpace = value;
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get => system.emissionEnabled;
                set => system.emissionEnabled = value;
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            /// <summary>
            /// Only stored. Emit ignores the shape, while Unity spawns particles over the assigned
            /// mesh's surface.
            /// </summary>
            public MeshRenderer meshRenderer
            {
                get => system.shapeMeshRenderer;
                set => system.shapeMeshRenderer = value;
            }

            public SkinnedMeshRenderer skinnedMeshRenderer
            {
                get => system.shapeSkinnedMeshRenderer;
                set => system.shapeSkinnedMeshRenderer = value;
            }
        }

        // Play state and live particles belong to this instance only: a copy made by Instantiate starts fresh.
        sealed class Runtime
        {
            internal bool playing;
            internal bool paused;
            internal bool stoppedEmitting;
            internal bool wasLive;
            internal readonly List<Particle> particles = new List<Particle>();
        }

        static readonly List<ParticleSystem> systems = new List<ParticleSystem>();
        static readonly ConditionalWeakTable<ParticleSystem, Runtime> runtimes = new ConditionalWeakTable<ParticleSystem, Runtime>();

        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onUpdate += UpdateAll;
            EngineLoop.onReset += () => systems.Clear();
        }

        float simulationSpeedValue = 1f;
        MinMaxCurve startLifetimeValue = 5f;
        Transform customSpace;
        bool emissionEnabled = true;
        MeshRenderer shapeMeshRenderer;
        SkinnedMeshRenderer shapeSkinnedMeshRenderer;
        bool playOnAwake = true;

        public ParticleSystem()
        {
            systems.Add(this);
        }

        Runtime state => runtimes.GetValue(this, _ => new Runtime());

        bool IsLive()
        {
            GameObject go = gameObjectRef;
            return !isDestroyed && go != null && go.sceneData != null && go.activeInHierarchy;
        }

        // A call made on a live system settles its activation, so play on awake does not override it later.
        Runtime Touch()
        {
            Runtime r = state;
            r.wasLive = IsLive();
            return r;
        }

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        public ShapeModule shape => new ShapeModule(this);

        public bool isPlaying
        {
            get
            {
                Runtime r = state;
                return r.playing && !r.paused;
            }
        }

        public bool isEmitting
        {
            get
            {
                Runtime r = state;
                return r.playing && !r.paused && !r.stoppedEmitting && emissionEnabled;
            }
        }

        public bool isPaused => state.paused;

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem s in Targets(withChildren))
            {
                Runtime r = s.Touch();
                r.playing = true;
                r.paused = false;
                r.stoppedEmitting = false;
            }
        }

        // Emission stops; the system keeps playing until its particles have died.
        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem s in Targets(withChildren))
            {
                Runtime r = s.Touch();
                r.stoppedEmitting = true;
                r.paused = false;
                if (r.particles.Count == 0) r.playing = false;
            }
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem s in Targets(withChildren))
            {
                Runtime r = s.Touch();
                if (r.playing) r.paused = true;
            }
        }

        public void Clear() => Clear(true);

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem s in Targets(withChildren)) s.state.particles.Clear();
        }

        // New particles at the system's position, living startLifetime seconds.
        public void Emit(int count)
        {
            // Unlike Unity, no shape, start speed or other start settings are applied. Every
            // particle starts at the transform's position with zero velocity, so Step only ages it
            // and never moves it.
            Runtime r = Touch();
            Vector3 at = transform != null ? transform.position : Vector3.zero;
            for (int i = 0; i < count; i++)
                r.particles.Add(new Particle { position = at, remainingLifetime = startLifetimeValue.constant });
            if (!r.playing)
            {
                r.playing = true;
                r.stoppedEmitting = true;
            }
        }

        public int GetParticles(Particle[] particles)
        {
            if (particles == null) throw new ArgumentNullException(nameof(particles));
            List<Particle> live = state.particles;
            int n = Math.Min(particles.Length, live.Count);
            live.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles)
        {
            List<Particle> live = state.particles;
            live.Clear();
            if (particles != null) live.AddRange(particles);
        }

        List<ParticleSystem> Targets(bool withChildren)
        {
            List<ParticleSystem> list = new List<ParticleSystem>();
            if (withChildren && gameObject != null) list.AddRange(gameObject.GetComponentsInChildren<ParticleSystem>(true));
            if (!list.Contains(this)) list.Insert(0, this);
            return list;
        }

        static void UpdateAll()
        {
            systems.RemoveAll(s => s.isDestroyed);
            foreach (ParticleSystem s in systems.ToArray()) s.Step(Time.deltaTime);
        }

        // Systems start when their object becomes active in a scene (play on awake) and stop and clear when it
        // goes inactive; live particles age and move.
        void Step(float deltaTime)
        {
            bool live = IsLive();
            Runtime r = state;
            if (live != r.wasLive)
            {
                r.wasLive = live;
                if (live && playOnAwake)
                {
                    r.particles.Clear();
                    r.playing = true;
                    r.paused = false;
                    r.stoppedEmitting = false;
                }
                else if (!live)
                {
                    r.particles.Clear();
                    r.playing = false;
                    r.paused = false;
                }
            }
            if (!live || !r.playing || r.paused) return;
            float dt = deltaTime * simulationSpeedValue;
            for (int i = r.particles.Count - 1; i >= 0; i--)
            {
                Particle p = r.particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f)
                {
                    r.particles.RemoveAt(i);
                    continue;
                }
                p.position += p.velocity * dt;
                r.particles[i] = p;
            }
            if (r.stoppedEmitting && r.particles.Count == 0) r.playing = false;
        }
    }
}
