// Stand-in for Unity's UnityEngine.Rigidbody: velocity and forces integrated each fixed step by PhysicsWorld.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has ForceMode.Acceleration (value 5), which this enum lacks, so that mode cannot
    /// be passed here.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2
    }

    /// <summary>
    /// Unity's Extrapolate value (2) is absent here.
    /// </summary>
    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    /// <summary>
    /// Unity also offers ContinuousDynamic and ContinuousSpeculative, which are absent here.
    /// </summary>
    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1
    }

    public class Rigidbody : Component
    {
        const float SleepEnergy = 0.005f;
        const int StepsToSleep = 10;

        Vector3 m_Velocity;
        Vector3 m_AngularVelocity;
        float m_Mass = 1f;
        internal Vector3 pendingVelocityChange;
        internal Vector3 pendingAngularVelocityChange;
        internal bool hasMovePosition;
        internal Vector3 movePosition;
        internal bool hasMoveRotation;
        internal Quaternion moveRotation;
        internal int quietSteps;

        public Rigidbody()
        {
            PhysicsWorld.allBodies.Add(this);
        }

        public Vector3 velocity
        {
            get => m_Velocity;
            set { m_Velocity = value; quietSteps = 0; }
        }

        public Vector3 angularVelocity
        {
            get => m_AngularVelocity;
            set { m_AngularVelocity = value; quietSteps = 0; }
        }

        public float mass
        {
            get => m_Mass;
            set => m_Mass = Math.Max(value, 1e-7f);
        }

        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public Vector3 centerOfMass { get; set; }

        public Vector3 position
        {
            get => transform.position;
            set { transform.position = value; quietSteps = 0; }
        }

        internal Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        public void MovePosition(Vector3 position)
        {
            hasMovePosition = true;
            movePosition = position;
            quietSteps = 0;
        }

        public void MoveRotation(Quaternion rot)
        {
            hasMoveRotation = true;
            moveRotation = rot;
            quietSteps = 0;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            pendingVelocityChange += VelocityChangeOf(force, mode);
            quietSteps = 0;
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Torque becomes angular velocity here by dividing by mass, as force does, whereas
            // Unity divides it through the body's inertia tensor, so spin rates differ from
            // Unity's.
            pendingAngularVelocityChange += VelocityChangeOf(torque, mode);
            quietSteps = 0;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 offset = worldCenterOfMass - explosionPosition;
            float distance = offset.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 dir = distance > 1e-5f ? offset / distance : Vector3.up;
            AddForce(dir * (explosionForce * falloff));
        }

        public void WakeUp()
        {
            quietSteps = 0;
        }

        public bool IsSleeping()
        {
            return quietSteps >= StepsToSleep;
        }

        Vector3 VelocityChangeOf(Vector3 amount, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Impulse: return amount / m_Mass;
                case ForceMode.VelocityChange: return amount;
                default: return amount * (Time.fixedDeltaTime / m_Mass);
            }
        }

        internal void Integrate(float dt, Vector3 gravity)
        {
            if (hasMovePosition)
            {
                transform.position = movePosition;
                hasMovePosition = false;
            }
            if (hasMoveRotation)
            {
                transform.rotation = moveRotation;
                hasMoveRotation = false;
            }

            Vector3 dv = pendingVelocityChange;
            Vector3 dw = pendingAngularVelocityChange;
            pendingVelocityChange = Vector3.zero;
            pendingAngularVelocityChange = Vector3.zero;

            if (isKinematic) return;

            Vector3 v = m_Velocity + dv;
            if (useGravity) v += gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            RigidbodyConstraints c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;

            Vector3 w = m_AngularVelocity + dw;
            w *= Mathf.Clamp01(1f - angularDrag * dt);
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;

            m_Velocity = v;
            m_AngularVelocity = w;

            if (v.sqrMagnitude > 0f)
                transform.position += v * dt;
            float speed = w.magnitude;
            if (speed > 1e-6f)
                transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * transform.rotation;
        }

        internal void SetVelocityFromContact(Vector3 v)
        {
            m_Velocity = v;
        }

        internal void UpdateSleep()
        {
            float energy = 0.5f * (m_Velocity.sqrMagnitude + m_AngularVelocity.sqrMagnitude);
            if (energy < SleepEnergy)
            {
                if (quietSteps < StepsToSleep) quietSteps++;
            }
            else
            {
                quietSteps = 0;
            }
        }
    }
}
