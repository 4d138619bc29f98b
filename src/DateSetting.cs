/*
 * Each method reads the whole vector, changes one axis and writes it back, because a Vector3
 * property gives a copy and a changed copy would never reach the transform.
 */
using UnityEngine;

/// <summary>Sets one component of a transform.</summary>
public static class DateSetting
{
    public static void SetEulerAnglesY(Transform t, float y)
    {
        Vector3 v = t.eulerAngles;
        v.y = y;
        t.eulerAngles = v;
    }

    public static void SetLocalPositionY(Transform t, float y)
    {
        Vector3 v = t.localPosition;
        v.y = y;
        t.localPosition = v;
    }

    public static void SetLocalPositionZ(Transform t, float z)
    {
        Vector3 v = t.localPosition;
        v.z = z;
        t.localPosition = v;
    }
}
