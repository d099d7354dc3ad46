using UnityEngine;

public static class Utils
{
    /// <summary>
    /// The speed that covers the distance from one point to the other in the given time.
    /// </summary>
    public static float GetSpeed(Vector3 from, Vector3 to, float time)
    {
        return Vector3.Distance(from, to) / time;
    }

    /// <summary>
    /// Signed, so that adding it each frame also reaches a smaller angle or scale.
    /// </summary>
    public static float GetSpeed(float from, float to, float time)
    {
        return (to - from) / time;
    }
}
