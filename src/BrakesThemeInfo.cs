/// <summary>
/// Brakes' theme settings. Global's static constructor hands GetRandomThemeRange to the
/// ThemeInfo.GetRandomThemeRange hook.
/// </summary>
public static class BrakesThemeInfo
{
    /// <summary>
    /// The first themes of the set that are picked at random and shown in the theme menu.
    /// </summary>
    public static int GetRandomThemeRange()
    {
        return 4;
    }
}
