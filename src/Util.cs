using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Shared maths, random and coroutine helpers.
/// </summary>
public static class Util
{
    public static Vector3 ZeroY(this Vector3 v)
    {
        return new Vector3(v.x, 0, v.z);
    }

    public static Vector3 SetY(float y, Vector3 v)
    {
        return new Vector3(v.x, y, v.z);
    }

    public static bool Coinflip()
    {
        return Random.value < 0.5f;
    }

    /// <summary>
    /// Maps value from [inMin, inMax] onto [outMin, outMax], clamped at both ends.
    /// </summary>
    public static float RangeLerp(float outMin, float outMax, float inMin, float inMax, float value)
    {
        return Mathf.Lerp(outMin, outMax, Mathf.InverseLerp(inMin, inMax, value));
    }

    public static float RangeLerp(float outMin, float outMax, float inMin, float inMax, float value, AnimationCurve curve)
    {
        return Mathf.Lerp(outMin, outMax, curve.Evaluate(Mathf.InverseLerp(inMin, inMax, value)));
    }

    /// <summary>
    /// Frame-rate independent chase: the gap shrinks by the same share every second whatever the
    /// frame length.
    /// </summary>
    public static Vector3 FollowLerp(Vector3 current, Vector3 target, float speed, bool unscaled = false)
    {
        return Vector3.Lerp(current, target, FollowFactor(speed, unscaled ? Time.unscaledDeltaTime : Time.deltaTime));
    }

    public static float FollowLerp(float current, float target, float speed, bool unscaled = false)
    {
        return Mathf.Lerp(current, target, FollowFactor(speed, unscaled ? Time.unscaledDeltaTime : Time.deltaTime));
    }

    public static Vector3 FollowLerpFixed(Vector3 current, Vector3 target, float speed)
    {
        return Vector3.Lerp(current, target, FollowFactor(speed, Time.fixedDeltaTime));
    }

    static float FollowFactor(float speed, float deltaTime)
    {
        return 1 - Mathf.Exp(-speed * deltaTime);
    }

    /// <summary>
    /// Lerps with an eased share that overshoots a little before settling, e.g. t = 0.5 moves
    /// about 109% of the way.
    /// </summary>
    public static Vector3 SpringLerp(Vector3 current, Vector3 target, float t)
    {
        t = Mathf.Clamp01(t);
        float spring = 1 - Mathf.Cos(t * Mathf.PI * 2.5f) * Mathf.Pow(1 - t, 3);
        return Vector3.LerpUnclamped(current, target, spring);
    }

    public static bool CheckNaNVector3(Vector3 v)
    {
        return float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z);
    }

    /// <summary>
    /// A random value in [min, max] outside (deadMin, deadMax). With no room outside the dead
    /// zone it falls back to the whole range.
    /// </summary>
    public static float RandomWithDeadZone(float min, float max, float deadMin, float deadMax)
    {
        float lowEnd = Mathf.Min(deadMin, max);
        float highStart = Mathf.Max(deadMax, min);
        float lowSpan = Mathf.Max(0, lowEnd - min);
        float highSpan = Mathf.Max(0, max - highStart);
        if (lowSpan + highSpan <= 0)
        {
            return Random.Range(min, max);
        }

        float r = Random.Range(0, lowSpan + highSpan);
        return r < lowSpan ? min + r : highStart + (r - lowSpan);
    }

    /// <summary>
    /// Seeded, so the same seed always gives the same vector.
    /// </summary>
    public static Vector3 RandomBetweenVectors(Vector3 min, Vector3 max, int seed)
    {
        System.Random random = new System.Random(seed);
        return new Vector3(
            Mathf.Lerp(min.x, max.x, (float)random.NextDouble()),
            Mathf.Lerp(min.y, max.y, (float)random.NextDouble()),
            Mathf.Lerp(min.z, max.z, (float)random.NextDouble()));
    }

    /// <summary>
    /// Picks by weight. When no weight is above zero every item is equally likely; an empty set
    /// gives default.
    /// </summary>
    public static T RandomSelection<T>(IEnumerable<T> items, Func<T, float> weight)
    {
        List<T> list = items.ToList();
        if (list.Count == 0)
        {
            return default;
        }

        float total = 0;
        foreach (T item in list)
        {
            total += Mathf.Max(0, weight(item));
        }
        if (total <= 0)
        {
            return list[Random.Range(0, list.Count)];
        }

        float pick = Random.Range(0, total);
        foreach (T item in list)
        {
            float w = Mathf.Max(0, weight(item));
            if (w <= 0)
            {
                continue;
            }
            if (pick < w)
            {
                return item;
            }
            pick -= w;
        }
        return list.Last(item => weight(item) > 0);
    }

    public static T RandomSelection<T>(IList<T> items)
    {
        if (items.Count == 0)
        {
            return default;
        }
        return items[Random.Range(0, items.Count)];
    }

    public static Vector3 GetClosestPointOnFiniteLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
    {
        Vector3 line = lineEnd - lineStart;
        float length = line.magnitude;
        if (length <= 0)
        {
            return lineStart;
        }

        Vector3 direction = line / length;
        float along = Mathf.Clamp(Vector3.Dot(point - lineStart, direction), 0, length);
        return lineStart + direction * along;
    }

    /// <summary>
    /// A unit direction on the flat XZ circle, 0 degrees pointing forward (+Z) and 90 pointing right.
    /// </summary>
    public static Vector3 DegreesToVector3(float degrees)
    {
        float radians = degrees * Mathf.Deg2Rad;
        return new Vector3(Mathf.Sin(radians), 0, Mathf.Cos(radians));
    }

    /// <summary>
    /// Rings of unit rays from pole to pole, spaced 360 / equatorRayCount degrees apart. The
    /// equator gets equatorRayCount rays and each ring fewer as it nears a pole, which gets one.
    /// </summary>
    public static List<Vector3> GetSphericalRays(int equatorRayCount)
    {
        List<Vector3> rays = new List<Vector3>();
        if (equatorRayCount <= 0)
        {
            return rays;
        }

        float step = 360f / equatorRayCount;
        int ringsEachSide = Mathf.FloorToInt(90f / step);
        for (int ring = -ringsEachSide; ring <= ringsEachSide; ring++)
        {
            float latitude = ring * step * Mathf.Deg2Rad;
            int count = Mathf.Max(1, Mathf.RoundToInt(equatorRayCount * Mathf.Cos(latitude)));
            for (int i = 0; i < count; i++)
            {
                float longitude = 2 * Mathf.PI * i / count;
                rays.Add(new Vector3(
                    Mathf.Cos(latitude) * Mathf.Sin(longitude),
                    Mathf.Sin(latitude),
                    Mathf.Cos(latitude) * Mathf.Cos(longitude)));
            }
        }
        return rays;
    }

    /// <summary>
    /// Solves startHeight + verticalVelocity * t + gravity * t * t / 2 = targetHeight and gives the
    /// later positive time, the one on the way down for a lob. success is false when the height is
    /// never reached.
    /// </summary>
    public static (bool success, float result) CalculateTimeToReachHeight(float verticalVelocity, float gravity, float startHeight, float targetHeight)
    {
        float a = gravity * 0.5f;
        float b = verticalVelocity;
        float c = startHeight - targetHeight;

        if (Mathf.Approximately(a, 0))
        {
            if (Mathf.Approximately(b, 0))
            {
                return (false, 0);
            }
            float t = -c / b;
            return t > 0 ? (true, t) : (false, 0);
        }

        float discriminant = b * b - 4 * a * c;
        if (discriminant < 0)
        {
            return (false, 0);
        }

        float root = Mathf.Sqrt(discriminant);
        float t1 = (-b + root) / (2 * a);
        float t2 = (-b - root) / (2 * a);
        float later = Mathf.Max(t1, t2);
        return later > 0 ? (true, later) : (false, 0);
    }

    public static IEnumerator ScrollObjectViaCurve(Transform target, Vector3 from, Vector3 to, float duration, AnimationCurve curve)
    {
        float t = 0;
        while (t < duration)
        {
            if (!target)
            {
                yield break;
            }
            target.position = Vector3.LerpUnclamped(from, to, curve.Evaluate(t / duration));
            t += Time.deltaTime;
            yield return null;
        }

        if (target)
        {
            target.position = Vector3.LerpUnclamped(from, to, curve.Evaluate(1));
        }
    }

    public static IEnumerator SetObjectUpViaCurve(Transform target, Vector3 fromUp, Vector3 toUp, float duration, AnimationCurve curve)
    {
        float t = 0;
        while (t < duration)
        {
            if (!target)
            {
                yield break;
            }
            target.up = Vector3.Slerp(fromUp, toUp, curve.Evaluate(t / duration));
            t += Time.deltaTime;
            yield return null;
        }

        if (target)
        {
            target.up = Vector3.Slerp(fromUp, toUp, curve.Evaluate(1));
        }
    }

    /// <summary>
    /// Every descendant, depth first; the root itself is left out.
    /// </summary>
    public static List<GameObject> GetAllChildGameObjects(Transform root)
    {
        List<GameObject> children = new List<GameObject>();
        for (int i = 0; i < root.childCount; i++)
        {
            Transform child = root.GetChild(i);
            children.Add(child.gameObject);
            children.AddRange(GetAllChildGameObjects(child));
        }
        return children;
    }

    /// <summary>
    /// Runs on GameManager, or GUIManager when there is none; with neither it runs at once.
    /// </summary>
    public static void Runin2Frames(Action action)
    {
        MonoBehaviour host = GameManager.instance ? GameManager.instance : (MonoBehaviour)GUIManager.instance;
        if (!host)
        {
            action();
            return;
        }
        host.StartCoroutine(Runin2FramesRoutine(action));
    }

    static IEnumerator Runin2FramesRoutine(Action action)
    {
        yield return null;
        yield return null;
        action();
    }

    /// <summary>
    /// Writes every field of the object, public or not, to the log in one message.
    /// </summary>
    public static void DebugEverything(object target)
    {
        if (target == null)
        {
            Debug.Log("DebugEverything: null");
            return;
        }

        StringBuilder output = new StringBuilder(target.GetType().Name + ":\n");
        for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                output.Append(field.Name).Append(" = ").Append(field.GetValue(target)).Append('\n');
            }
        }
        Debug.Log(output.ToString());
    }
}
