// Stands in for the publisher's message service: the server has no message, so showPopup is never
// raised. The handler is an Action<string> (the game's NotificationPopup.Show).
using System;

public static class DraranorMessages
{
    public static event Action<string> showPopup;
}
