// Stands in for the publisher's notification and session service: the calls do nothing.
using System;

public static class DraranorCompass
{
    [Flags]
    public enum NotificationType
    {
        Toast = 1,
        LOCAL = 2,
        PUSH = 4
    }

    public static void SetNotificationsAllowed(NotificationType type)
    {
    }

    public static void ApplySessionStats()
    {
    }

    public static void EndRound()
    {
    }
}
