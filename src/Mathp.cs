/*
 * Float and Vector3 helpers in the style of Mathf, built on System.Math.
 */
using UnityEngine;

public sealed class Mathp
{
    /// <summary>
    /// The difference is wrapped to −180 to 180 so the blend takes the shorter way around. Example:
    /// from 350 to 10 with t = 0.5, Repeat(−340, 360) = 20 gives 360. Since t is not clamped, t = 2
    /// gives 390.
    /// </summary>
    public static float LerpAngleUnclamped(float a, float b, float t)
    {
        float num = Mathp.Repeat(b - a, 360f);
        if (num > 180f)
        {
            num -= 360f;
        }
        return a + num * t;
    }

    /// <summary>
    /// Wraps t into 0 to range for a positive range, negative values included: Repeat(−340, 360) =
    /// 20.
    /// </summary>
    private static float Repeat(float t, float range)
    {
        return t - (float)System.Math.Floor((double)(t / range)) * range;
    }

    /// <summary>
    /// Same as LerpAngleUnclamped with t held to 0 to 1. Example: from 10 to 200, the 190
    /// difference becomes −170, so t = 1 gives −160, the same heading as 200.
    /// </summary>
    public static float LerpAngle(float a, float b, float t)
    {
        t = Clamp01(t);
        // The floor brings b - a into 0 to 360, as LerpAngleUnclamped does.
        float num = b - a - (float)FloorToInt((b - a) / 360) * 360;
        if (num > 180f)
        {
            num -= 360f;
        }
        return a + num * t;
    }

    public static float Abs(float value)
    {
        if (value < 0f)
        {
            value *= -1f;
        }
        return value;
    }

    public static float Clamp01(float value)
    {
        if (value < 0f)
        {
            return 0f;
        }
        if (value > 1f)
        {
            return 1f;
        }
        return value;
    }

    public static float Clamp(float value, float min, float max)
    {
        if (value < min)
        {
            return min;
        }
        if (value > max)
        {
            return max;
        }
        return value;
    }

    /// <summary>
    /// Rounds toward negative infinity: −1.5 gives −2, where a plain cast would give −1.
    /// </summary>
    public static int FloorToInt(float value)
    {
        return (int)System.Math.Floor(value);
    }

    public static int CeilToInt(float value)
    {
        return (int)System.Math.Ceiling(value);
    }

    public static float Floor(float value)
    {
        return (float)System.Math.Floor(value);
    }

    public static float Ceil(float value)
    {
        return (float)System.Math.Ceiling(value);
    }

    /// <summary>
    /// Vector3 is a struct, so a is the caller's value copied and the caller's vector stays
    /// unchanged.
    /// </summary>
    public static Vector3 MultiplyVector3(Vector3 a, float b)
    {
        a.x *= b;
        a.y *= b;
        a.z *= b;

        return a;
    }

    /// <summary>
    /// Exact equality per component with no tolerance, so results of separate float sums can differ
    /// in the last bit.
    /// </summary>
    public static bool CompareVector3(Vector3 a, Vector3 b)
    {
        if (a.x != b.x)
            return false;

        if (a.y != b.y)
            return false;

        if (a.z != b.z)
            return false;

        return true;
    }

    /// <summary>
    /// Divides by the length, so a zero vector gives NaN components.
    /// </summary>
    public static Vector3 NormalizeVector3(Vector3 source)
    {
        float num = (float)System.Math.Sqrt((double)(source.x * source.x + source.y * source.y + source.z * source.z));
        source.x /= num;
        source.y /= num;
        source.z /= num;

        return source;
    }

}
