// Stand-in for Unity's UnityEngine.ConstantForce: its relative force and torque are added to the body each fixed step.
namespace UnityEngine
{
    public class ConstantForce : MonoBehaviour
    {
        public Vector3 relativeForce { get; set; }
        public Vector3 relativeTorque { get; set; }

        void FixedUpdate()
        {
            Rigidbody body = GetComponent<Rigidbody>();
            if (body == null) return;
            if (relativeForce != Vector3.zero) body.AddForce(transform.TransformDirection(relativeForce));
            if (relativeTorque != Vector3.zero) body.AddTorque(transform.TransformDirection(relativeTorque));
        }
    }
}
