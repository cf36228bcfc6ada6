using UnityEngine;

public static class Vector3Extensions
{
    /// <summary>
    /// True when the two positions lie within tolerance of each other.
    /// </summary>
    public static bool Approximately(this Vector3 position, Vector3 other, float tolerance)
    {
        return (position - other).magnitude <= tolerance;
    }
}
