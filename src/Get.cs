using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers that every script uses: timing, distances, timer text and rich-text colours.
/// </summary>
public static class Get
{
    /// <summary>
    /// True once the given seconds of game time have passed since the time given.
    /// </summary>
    public static bool IntervalElapsedSince(float since, float seconds)
    {
        return Time.time - since >= seconds;
    }

    public static float DistanceTo(Transform from, Transform to)
    {
        return Vector3.Distance(from.position, to.position);
    }

    public static float DistanceTo(Transform from, Vector3 to)
    {
        return Vector3.Distance(from.position, to);
    }

    /// <summary>
    /// Whole seconds as "m:ss", e.g. 300 gives "5:00" and 8.6 gives "0:08".
    /// </summary>
    public static string timerToString(float seconds)
    {
        int whole = (int)seconds;
        return whole / 60 + ":" + (whole % 60).ToString("00");
    }

    /// <summary>
    /// Rich text, e.g. "<color=#FF0000>text</color>" for red.
    /// </summary>
    public static string Colored(string text, Color color)
    {
        return "<color=#" + ((int)(color.r * 255f)).ToString("X2") + ((int)(color.g * 255f)).ToString("X2") + ((int)(color.b * 255f)).ToString("X2") + ">" + text + "</color>";
    }

    public static string ColorString(object value, Color color)
    {
        return Colored(value.ToString(), color);
    }

    /// <summary>
    /// Empties the builder; releaseMemory also gives back its capacity.
    /// </summary>
    public static void Clear(StringBuilder builder, bool releaseMemory)
    {
        builder.Length = 0;
        if (releaseMemory)
        {
            builder.Capacity = 0;
        }
    }

    public static Vector3 Above(this Vector3 position, float height)
    {
        return position + Vector3.up * height;
    }
}
