// Stand-in for the CameraShake package's KickShake: one push toward a direction over the attack time, then back over the release time.
using UnityEngine;

namespace CameraShake
{
    public class KickShake : ICameraShake
    {
        public class Params
        {
            public Displacement strength = new Displacement(Vector3.zero, Vector3.one);
            public float attackTime = 0.05f;
            public AnimationCurve attackCurve;
            public float releaseTime = 0.2f;
            public AnimationCurve releaseCurve;
        }

        private readonly Params _params;
        private readonly Displacement _direction;
        private Displacement _peak;
        private float _time;

        public KickShake(Params parameters, Displacement direction)
        {
            _params = parameters;
            _direction = direction;
        }

        public Displacement CurrentDisplacement { get; private set; }

        public bool IsFinished { get; private set; }

        public void Initialize(Vector3 cameraPosition, Quaternion cameraRotation)
        {
            _peak = _direction.ScaledBy(_params.strength);
            _time = 0f;
            CurrentDisplacement = Displacement.Zero;
            IsFinished = false;
        }

        public void Update(float deltaTime, Vector3 cameraPosition, Quaternion cameraRotation)
        {
            if (IsFinished) return;
            _time += deltaTime;
            float attack = Mathf.Max(0f, _params.attackTime);
            float release = Mathf.Max(0f, _params.releaseTime);
            if (_time < attack)
            {
                CurrentDisplacement = _peak * Progress(_params.attackCurve, _time / attack);
            }
            else if (_time < attack + release)
            {
                CurrentDisplacement = _peak * (1f - Progress(_params.releaseCurve, (_time - attack) / release));
            }
            else
            {
                CurrentDisplacement = Displacement.Zero;
                IsFinished = true;
            }
        }

        /// The curve's value at t as the progress of a stage; linear with no curve.
        private static float Progress(AnimationCurve curve, float t)
        {
            t = Mathf.Clamp01(t);
            return curve != null && curve.length > 0 ? curve.Evaluate(t) : t;
        }
    }
}
