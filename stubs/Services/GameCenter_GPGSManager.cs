// Stands in for the Game Center / Google Play Games sign-in: the automatic sign-in at start has
// ended unsigned, and each new sign-in ends unsigned too, raising SignedInEvent(false).
using System;

public static class GameCenter_GPGSManager
{
    public static bool UserSignedIn = false;
    public static bool UserSignInComplete = true;

    public static event Action<bool> SignedInEvent;

    public static void SignIn()
    {
        UserSignInComplete = true;
        if (SignedInEvent != null)
        {
            SignedInEvent(false);
        }
    }
}
