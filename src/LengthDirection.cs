using UnityEngine;
/// <summary>
/// This script calculates 2D distance, angle and component values
/// in the XZ plane (top-down, 2D see). This allows the exclusion of
/// the vertical Y axis from any and all calculations. This works
/// very well for 3rd/1st person & isometric top-down view games.
/// </summary>
public class LengthDirection : MonoBehaviour
{
    public static void StormPrint(object message)
    {
    }

    /// <summary>
    /// This function calculates the x component of a distance/angle in the XZ plane.
    /// </summary>
    /// <param name="dist">The calculated distance.</param>
    /// <param name="angle">The desired angle.</param>
    public static float X(float dist, float angle)
    {
        // The Rad2Deg divide and multiply cancel, so this equals dist * cos(angle); e.g. 10 at 60
        // degrees gives 5.
        float angleInRad = angle * Mathf.Deg2Rad;
        return (dist / Mathf.Rad2Deg) * (Mathf.Cos(angleInRad) * Mathf.Rad2Deg);
    }

    /// <summary>
    /// This function calculates the z component of a distance/angle in the XZ plane.
    /// </summary>
    /// <param name="dist">The calculated distance.</param>
    /// <param name="angle">The desired angle.</param>
    public static float Z(float dist, float angle)
    {
        // Same as dist * sin(angle); angle 0 points along +X and 90 along +Z.
        float angleInRad = angle * Mathf.Deg2Rad;
        return (dist / Mathf.Rad2Deg) * (Mathf.Sin(angleInRad) * Mathf.Rad2Deg);
    }

    ///<summary>
    /// This function calculates the angle of a two-dimensional vector
    /// removing the Vertical Y component from the result. Ideal for 
    /// calculating angles between vectors when unconcerned about height.
    ///</summary>
    public static float XZ_Angle(Vector3 p1, Vector3 p2)
    {
        float ang;
        // Angle in degrees from p1 to p2, in the range -180 to 180, measured from +X toward +Z.
        ang = Mathf.Atan2(p2.z - p1.z, p2.x - p1.x) * 180 / Mathf.PI;
        return ang;
    }

    ///<summary>
    /// This function calculates the angle of a two-dimensional vector
    /// removing the Vertical Y component from the result. Ideal for 
    /// calculating angles between vectors when unconcerned about height.
    /// This function returns the distance, in XZ plane, between two
    /// positions in world space as a float data type.
    ///</summary>
    public static float XZ_Distance(Vector3 p1, Vector3 p2)
    {
        return Vector2.Distance(new Vector2(p1.x, p1.z), new Vector2(p2.x, p2.z));
    }

    /// <summary>Sets a vector to a certain magnitude/length</summary>
    public static Vector3 SetMagnitude(Vector3 A, float desiredLength)
    {
        // A zero vector divides by zero and yields NaN components.
        return A * (desiredLength / A.magnitude);
    }

    /// <summary>Clamps a vector to a certain range</summary>
    public static Vector3 ClampMagnitude(Vector3 A, float min, float max)
    {
        Vector3 adjustedVector = A;
        // Below min it is scaled up, above max scaled down; min must not exceed max.
        if (A.magnitude < min)
            adjustedVector = SetMagnitude(A, min);
        else if (A.magnitude > max)
            adjustedVector = SetMagnitude(A, max);

        return adjustedVector;
    }

}
