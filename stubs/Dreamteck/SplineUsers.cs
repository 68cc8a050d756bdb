// Stand-in for Dreamteck Splines' SplinePositioner and SplineFollower: components placed at, or moved along, a spline percent.
using UnityEngine;

namespace Dreamteck.Splines
{
    public class SplinePositioner : MonoBehaviour
    {
        public SplineComputer spline;
        private double _percent;

        public double GetPercent() => _percent;

        public void SetPercent(double percent)
        {
            _percent = percent < 0.0 ? 0.0 : percent > 1.0 ? 1.0 : percent;
            if (spline != null) transform.position = spline.EvaluatePosition(_percent);
        }
    }

    public class SplineFollower : MonoBehaviour
    {
        public SplineComputer spline;
        public bool follow = true;
        public float followSpeed = 1f;
        private double _percent;

        protected virtual void Update()
        {
            if (!follow || spline == null) return;
            _percent = spline.Travel(_percent, followSpeed * Time.deltaTime);
            ApplyPosition();
        }

        private void ApplyPosition()
        {
            if (spline == null) return;
            Vector3 position = spline.EvaluatePosition(_percent);
            Vector3 ahead = spline.EvaluatePosition(_percent < 1.0 ? _percent + 0.001 : _percent) - spline.EvaluatePosition(_percent < 1.0 ? _percent : _percent - 0.001);
            transform.position = position;
            // Facing comes from two nearby samples with world up, while Dreamteck's follower takes
            // rotation from the spline sample's own direction and normal.
            if (ahead.sqrMagnitude > 1e-10f) transform.rotation = Quaternion.LookRotation(ahead.normalized, Vector3.up);
        }
    }
}
