/*
 * Spins the object about Y at Speed turns per second, from a random starting angle on each enable.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{
    public float Speed;

    private float m_angle;

    public void OnEnable()
    {
        m_angle = Random.Range(0.0f, 360.0f);
    }

    public void Update()
    {
        m_angle += Speed * 360.0f * Time.deltaTime;

        transform.rotation = Quaternion.Euler(0.0f, -m_angle, 0.0f);
    }
}
