/*
 * Wanders the object between random targets kept within BoundingVolume of its start position. Each
 * frame it slerps from last frame's position toward the target by deltaTime * Speed, so it covers
 * a fraction of the remaining gap and slows near the target.
 */
using UnityEngine;

public class SimpleMoveExample : MonoBehaviour
{
    private Vector3 m_previous;
    private Vector3 m_target;
    private Vector3 m_originalPosition;

    public Vector3 BoundingVolume = new Vector3(3.0f, 1.0f, 3.0f);
    public float Speed = 10.0f;

    void Start()
    {
        m_originalPosition = transform.position;
        m_previous = transform.position; 
        m_target = transform.position; 
    }

    void Update()
    {
        transform.position = Vector3.Slerp(m_previous, m_target, Time.deltaTime * Speed);

        m_previous = transform.position;

        // Within 0.1 units, a new target 0.7 to 4 units away in a random direction is picked, then
        // clamped per axis; e.g. start y 0 and BoundingVolume.y 1 keep target y within -1 to 1.
        if (Vector3.Distance(m_target, transform.position) < 0.1f)
        {
            m_target = transform.position + Random.onUnitSphere * Random.Range(0.7f, 4.0f);

            m_target.Set(
                Mathf.Clamp(m_target.x, m_originalPosition.x - BoundingVolume.x, m_originalPosition.x + BoundingVolume.x),
                Mathf.Clamp(m_target.y, m_originalPosition.y - BoundingVolume.y, m_originalPosition.y + BoundingVolume.y),
                Mathf.Clamp(m_target.z, m_originalPosition.z - BoundingVolume.z, m_originalPosition.z + BoundingVolume.z));
        }
    }
}
