using UnityEngine;

/// <summary>
/// Puts a theme's sky on the scene. The showrooms use theme 0's sky and set the current theme's
/// back when they return to the main scene.
/// </summary>
public static class SkyboxRenderer
{
    public static void ApplySkybox(int index)
    {
        RenderSettings.skybox = ThemeInfoSet.instance.data[index].envSky;
    }

    /// <summary>
    /// Applies the sky of the theme at index (-1 for the current theme) from the theme set in
    /// Resources, and with applyAmbientLight its ambient light too.
    /// </summary>
    public static void LoadFromResources(int index, bool applyAmbientLight)
    {
        ThemeInfo theme = index < 0 ? ThemeInfo.current : ThemeInfoSet.instance.data[index];
        RenderSettings.skybox = theme.envSky;
        if (applyAmbientLight)
        {
            theme.ApplyAmbientLightSettings();
        }
    }
}
