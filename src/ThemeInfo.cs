using UnityEngine;
using UnityEngine.SceneManagement;
using System;

[Serializable]
public class FXOverride {
    public FXManager.FXType type;
    public GameObject effect;
}

// This object tracks a visual theming the world.
// It should be referenced by scripts that adjust the environment scene.
[CreateAssetMenu(fileName="NewTheme")]
public class ThemeInfo : ScriptableObject {
#region Static
    private static ThemeInfo _current;
    /// <summary>
    /// Lazily picks a theme on first access, so this is never null while the theme set has entries.
    /// </summary>
    public static ThemeInfo current { 
        get {
            EnsureInit();
            return _current;
        }
    }

    public static int currentIndex { get; private set; }
    public static int themeOverride = -1;

    // These are used by the Theme Select screen.
    public static Func<int> GetRandomThemeRange;
    public static Func<int,int> OverrideThemeIndex;

    public static void EnsureInit() {
        if (_current != null) return;
        int index = GetThemePreference();
        // A saved index outside the set falls back to a random theme.
        if (index >= 0 && index < ThemeInfoSet.instance.data.Length) {
            SetTheme(index);
        } else {
            SetRandomTheme();
        }
    }

    // Return the currently saved theme preference.
    public static int GetThemePreference() {
        // A non-negative themeOverride takes priority over the saved preference.
        return themeOverride >= 0 ? themeOverride : PlayerPrefs.GetInt("ThemeIndex", 0); 
    }

    // Store a new theme preference
    public static void SetThemePreference(int index) {
        PlayerPrefs.SetInt("ThemeIndex", index);
    }

    // Changes the theme to the given index.
    public static void SetTheme(int index) {
        currentIndex = index;
        _current = ThemeInfoSet.instance.data[index];
    }

    // Chooses a random theme.
    public static void SetRandomTheme() {
        // With no range provider, the range is 0..0, so theme 0 is chosen.
        int index = UnityEngine.Random.Range(0,GetRandomThemeRange != null ? GetRandomThemeRange() : 1);
        // The hook can remap the random pick, but its result must still be a valid index.
        if (OverrideThemeIndex != null) index = OverrideThemeIndex(index);
        SetTheme(index);
    }
#endregion
#region Instance

    /// <summary>
    /// The flags are matched one by one by exact, case-sensitive comparison in GetState.
    /// </summary>
    [Tooltip("A space separated list of state flag names.")]
    public string[] stateFlags = new string[0];

    public string themeUIname = string.Empty;
    public Sprite themeIcon;
    public Color themeIconBGColor = Color.blue;

    // This will override the sky gradient in the environment scene.
    [Tooltip("This will override the sky gradient in the environment scene.")]
    public Material envSky;

    // Environment Scene
    public Color fogColor = new Color(0x47/255.0f, 0x6F/255.0f, 0x40/255.0f);
    public float fogStart = 75.0f;
    public float fogEnd = 350.0f;

    // Hard path references to avoid bundling them in.
    public string envScene = "Skybox"; // default fog settings for legacy screens.
    public Color envFogColor = new Color(0x40/255.0f, 0x6F/255.0f, 0x55/255.0f);
    public float envFogStart = -37.72f;
    public float envFogEnd = 403.33f;
    public GameObject[] envTrees;
    public Texture2D[] envSplats;
    public float slowTimeIntensityScale = 1.0f;

    public FXOverride[] fxOverrides;
    public Material wheelTrail;
    public GameObject wheelGroundFX, wheelWaterFX;
    public string ambienceSound;

    public Vector3 lightRotation = new Vector3(-26.72953f, -63.81067f, 56.5094f);
    public Color lightColor = Color.white;
    public float lightIntensity = 1.03f;
    public Color ambientSkyColor, ambientEquatorColor, ambientGroundColor;
    public bool overrideLighting = false;

    public void LoadEnvScene() {
        SceneManager.LoadScene(envScene);
    }

    public bool GetState(string stateName) {
        foreach (string state in stateFlags) {
            if (state.Equals(stateName))
                return true;
        }
        return false;
    }

    public void ApplyAmbientLightSettings() {
        RenderSettings.ambientSkyColor = ambientSkyColor;
        RenderSettings.ambientEquatorColor = ambientEquatorColor;
        RenderSettings.ambientGroundColor = ambientGroundColor;
    }
#endregion Instance
}
