// Stands in for the Google Play Games sign-in widget of the main menu: never signed in, nothing to
// enable.
public static class PlayGamesWidget
{
    public static void EnableInteraction(bool enable)
    {
    }
}
