// Stand-in for the CameraShake package's BounceShake: a few bounces of decaying amplitude, each to the roughly opposite side.
using UnityEngine;

namespace CameraShake
{
    public class BounceShake : ICameraShake
    {
        public class Params
        {
            public float positionStrength = 0.05f;
            public float rotationStrength = 0.1f;
            public Displacement axesMultiplier = new Displacement(new Vector3(1f, 1f, 0.4f), new Vector3(1f, 1f, 0.4f));
            public float freq = 25f;
            public int numBounces = 5;
        }

        private const float Randomness = 0.5f;

        private readonly Params _params;
        private readonly bool _hasDirection;
        private Displacement _direction;
        private Displacement _previous;
        private Displacement _target;
        private int _bounce;
        private float _t;

        public BounceShake(Params parameters)
        {
            _params = parameters;
        }

        public BounceShake(Params parameters, Displacement initialDirection)
        {
            _params = parameters;
            _direction = initialDirection.Normalized;
            _hasDirection = true;
        }

        public Displacement CurrentDisplacement { get; private set; }

        public bool IsFinished { get; private set; }

        public void Initialize(Vector3 cameraPosition, Quaternion cameraRotation)
        {
            if (!_hasDirection) _direction = new Displacement(RandomUnit(), RandomUnit());
            _bounce = 0;
            _t = 0f;
            _previous = Displacement.Zero;
            _target = TargetFor(0);
            CurrentDisplacement = Displacement.Zero;
            IsFinished = _params.numBounces <= 0;
        }

        public void Update(float deltaTime, Vector3 cameraPosition, Quaternion cameraRotation)
        {
            if (IsFinished) return;
            float bounceTime = _params.freq > 0f ? 1f / _params.freq : 0f;
            _t += deltaTime;
            while (!IsFinished && _t >= bounceTime)
            {
                _t -= bounceTime;
                _bounce++;
                _previous = _target;
                if (_bounce > _params.numBounces)
                {
                    IsFinished = true;
                    CurrentDisplacement = Displacement.Zero;
                    return;
                }
                Displacement next = new Displacement(RandomUnit(), RandomUnit()) * Randomness - _direction;
                _direction = next.Normalized;
                _target = TargetFor(_bounce);
                if (bounceTime <= 0f) break;
            }
            float s = bounceTime > 0f ? Mathf.Clamp01(_t / bounceTime) : 1f;
            CurrentDisplacement = Displacement.Lerp(_previous, _target, s * s * (3f - 2f * s));
        }

        /// The peak of a bounce: full strength at the first, falling linearly, and back to rest after the last.
        private Displacement TargetFor(int bounce)
        {
            if (bounce >= _params.numBounces) return Displacement.Zero;
            float decay = 1f - (float)bounce / _params.numBounces;
            return _direction.ScaledBy(_params.axesMultiplier).ScaledBy(_params.positionStrength * decay, _params.rotationStrength * decay);
        }

        private static Vector3 RandomUnit()
        {
            Vector3 v = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
            return v.sqrMagnitude > 1e-6f ? v.normalized : Vector3.up;
        }
    }
}
