// Stand-in for the CameraShake package's Envelope: an intensity that rises over the attack, holds for the sustain and falls over the decay (seconds).
using UnityEngine;

namespace CameraShake
{
    public class Envelope
    {
        public class EnvelopeParams
        {
            public float attack = 0.1f;
            public float sustain = 0f;
            public float decay = 1f;
        }

        private readonly EnvelopeParams _params;
        private float _time;

        public Envelope(EnvelopeParams parameters)
        {
            _params = parameters ?? new EnvelopeParams();
        }

        public float Intensity { get; private set; }

        public bool IsFinished => _time >= Mathf.Max(0f, _params.attack) + Mathf.Max(0f, _params.sustain) + Mathf.Max(0f, _params.decay);

        public void Update(float deltaTime)
        {
            _time += deltaTime;
            float attack = Mathf.Max(0f, _params.attack);
            float sustain = Mathf.Max(0f, _params.sustain);
            float decay = Mathf.Max(0f, _params.decay);
            if (_time < attack) Intensity = _time / attack;
            else if (_time < attack + sustain) Intensity = 1f;
            else if (_time < attack + sustain + decay) Intensity = 1f - (_time - attack - sustain) / decay;
            else Intensity = 0f;
        }
    }
}
