/*
 * Stores a sphere or cube gizmo's shape, position, radius, color and expiry time.
 */
using UnityEngine;

[System.Serializable]
public class TimedGizmo
{
    public enum Shape { Sphere, Cube }

    public Shape shape { get; private set; }
    public float radius { get; private set; }
    public Vector3 position { get; private set; }
    public Color color { get; private set; }
    public float endTime { get; private set; }

    public TimedGizmo(Shape shape, Vector3 position, float radius, Color color, float time)
    {
        this.shape = shape;
        this.radius = radius;
        this.color = color;
        this.position = position;
        // Turns the duration into an absolute deadline: created at 10s with time 2, it ends at
        // 12s.
        endTime = Time.time + time;
    }
}
