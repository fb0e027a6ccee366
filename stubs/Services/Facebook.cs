// Stands in for the Facebook SDK: never signed in, and it registers no deep-link handler.
public static class Facebook
{
    public static void RegisterDeeplinkHandlers()
    {
    }
}
