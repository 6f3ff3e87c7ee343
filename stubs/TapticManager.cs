// Stand-in for the haptics device's TapticManager: vibrates nothing, prints each feedback.
using UnityEngine;

public enum ImpactFeedback
{
    Light,
    Medium,
    Heavy
}

public enum NotificationFeedback
{
    Success,
    Warning,
    Error
}

public static class TapticManager
{
    /// <summary>
    /// Always true in this stub, whatever device runs it.
    /// </summary>
    public static bool IsSupported()
    {
        return true;
    }

    public static void Impact(ImpactFeedback feedback)
    {
        Debug.Log("[Haptics] Impact " + feedback);
    }

    public static void Notification(NotificationFeedback feedback)
    {
        Debug.Log("[Haptics] Notification " + feedback);
    }
}
