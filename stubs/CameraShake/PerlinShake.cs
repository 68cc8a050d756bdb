// Stand-in for the CameraShake package's PerlinShake: smooth noise on each axis, summed over noise modes and shaped by an envelope.
using UnityEngine;

namespace CameraShake
{
    public class PerlinShake : ICameraShake
    {
        public struct NoiseMode
        {
            public float freq;
            public float amplitude;

            public NoiseMode(float freq, float amplitude)
            {
                this.freq = freq;
                this.amplitude = amplitude;
            }
        }

        public class Params
        {
            public Displacement strength = new Displacement(Vector3.zero, new Vector3(2f, 2f, 0.8f));
            public NoiseMode[] noiseModes = { new NoiseMode(6f, 1f) };
            public Envelope.EnvelopeParams envelope = new Envelope.EnvelopeParams();
        }

        private readonly Params _params;
        private Envelope _envelope;
        private readonly float[] _seeds = new float[6];
        private float _time;

        public PerlinShake(Params parameters)
        {
            _params = parameters;
        }

        public Displacement CurrentDisplacement { get; private set; }

        public bool IsFinished => _envelope != null && _envelope.IsFinished;

        public void Initialize(Vector3 cameraPosition, Quaternion cameraRotation)
        {
            _envelope = new Envelope(_params.envelope);
            for (int i = 0; i < _seeds.Length; i++) _seeds[i] = Random.Range(0f, 1000f);
            _time = 0f;
            CurrentDisplacement = Displacement.Zero;
        }

        public void Update(float deltaTime, Vector3 cameraPosition, Quaternion cameraRotation)
        {
            if (_envelope == null) Initialize(cameraPosition, cameraRotation);
            _time += deltaTime;
            _envelope.Update(deltaTime);

            Vector3 position = new Vector3(Channel(0), Channel(1), Channel(2));
            Vector3 euler = new Vector3(Channel(3), Channel(4), Channel(5));
            CurrentDisplacement = new Displacement(position, euler).ScaledBy(_params.strength) * _envelope.Intensity;
        }

        /// The amplitude-weighted sum of the modes' noise on one axis, in -1..1.
        private float Channel(int index)
        {
            float sum = 0f;
            float total = 0f;
            foreach (NoiseMode mode in _params.noiseModes ?? new NoiseMode[0])
            {
                sum += mode.amplitude * Noise(_seeds[index] + _time * mode.freq);
                total += Mathf.Abs(mode.amplitude);
            }
            return total > 0f ? sum / total : 0f;
        }

        /// Smoothly interpolated lattice noise in -1..1.
        private static float Noise(float x)
        {
            float cell = Mathf.Floor(x);
            float f = x - cell;
            float a = Lattice((int)cell);
            float b = Lattice((int)cell + 1);
            return Mathf.Lerp(a, b, f * f * (3f - 2f * f));
        }

        private static float Lattice(int i)
        {
            unchecked
            {
                uint h = (uint)i * 747796405u + 2891336453u;
                h = ((h >> (int)((h >> 28) + 4u)) ^ h) * 277803737u;
                h = (h >> 22) ^ h;
                return h / (float)uint.MaxValue * 2f - 1f;
            }
        }
    }
}
