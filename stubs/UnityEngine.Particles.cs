// Stand-in for UnityEngine's ParticleSystem and its modules, written for this project: a system
// keeps the values set on it and draws nothing. As in Unity, the modules are small structs that
// write through to their system, so `var em = ps.emission; em.rateOverTime = 3;` changes ps.
using System;

namespace UnityEngine {

    public class ParticleSystem : Component {
        // The system's settings, reached through the modules.
        internal float duration = 5f;
        internal bool loop = true;
        internal MinMaxGradient startColor = Color.white;
        internal MinMaxCurve startLifetime = 5f;
        internal MinMaxCurve rateOverTime = 10f;
        internal Burst[] bursts = new Burst[0];

        // Unity's default plays on awake: a system emits from the start until it is stopped.
        public bool isEmitting { get; private set; } = true;

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public void Play() { isEmitting = true; }
        public void Stop() { isEmitting = false; }

        public struct MinMaxCurve {
            public float constantMin;
            public float constantMax;

            // A constant curve has min and max equal; constant reads and writes max.
            public MinMaxCurve(float constant) { constantMin = constant; constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }

            public float constant {
                get { return constantMax; }
                set { constantMin = value; constantMax = value; }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient {
            public Color color;

            public MinMaxGradient(Color color) { this.color = color; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct Burst {
            public float time;
            public short count;

            public Burst(float time, short count) { this.time = time; this.count = count; }
        }

        public struct EmissionModule {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime {
                get { return system.rateOverTime; }
                set { system.rateOverTime = value; }
            }

            // For a constant rate the multiplier is the rate itself.
            public float rateOverTimeMultiplier {
                get { return system.rateOverTime.constant; }
                set { system.rateOverTime = value; }
            }

            public void SetBurst(int index, Burst burst) {
                system.bursts[index] = burst;
            }

            public void SetBursts(Burst[] bursts) {
                system.bursts = (Burst[])bursts.Clone();
            }
        }

        public struct MainModule {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration {
                get { return system.duration; }
                set { system.duration = value; }
            }

            public bool loop {
                get { return system.loop; }
                set { system.loop = value; }
            }

            public MinMaxGradient startColor {
                get { return system.startColor; }
                set { system.startColor = value; }
            }

            public MinMaxCurve startLifetime {
                get { return system.startLifetime; }
                set { system.startLifetime = value; }
            }
        }
    }
}
