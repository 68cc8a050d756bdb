/*
 * Moves the object on the XZ plane with the W, A, S and D keys at Speed units per second and
 * exposes the resulting velocity.
 */
using UnityEngine;

public class WASD : MonoBehaviour
{
    public float Speed = 1.0f;
    public float Omega = 1.0f;

    public Vector3 m_velocity;

    public Vector3 Velocity => m_velocity;

    public void Update()
    {
        Vector3 inDir = Vector3.zero;
        float inOmega = 0.0f;

        if (Input.GetKey(KeyCode.W))
        {
            inDir.z += 1;
        }

        if (Input.GetKey(KeyCode.A))
        {
            inDir.x -= 1;
        }

        if (Input.GetKey(KeyCode.S))
        {
            inDir.z -= 1;
        }

        if (Input.GetKey(KeyCode.D))
        {
            inDir.x += 1;
        }

        // Normalising keeps diagonals from being faster: W plus D gives (1,0,1), length 1.41,
        // scaled to length 1.
        Vector3 delta = inDir.sqrMagnitude > 0.0f ? inDir.normalized * Speed * Time.deltaTime : Vector3.zero;
        Quaternion deltaRot = Quaternion.AngleAxis((inOmega * Omega * Mathf.Rad2Deg) * Time.deltaTime, Vector3.up);

        // This gives Speed along the input direction, or zero when no key is held.
        m_velocity = delta / Time.deltaTime;

        transform.position += delta;
        transform.rotation = deltaRot * transform.rotation;
    }
}
