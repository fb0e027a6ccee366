/*
 * Lazily loads the theme list asset from Resources on first access and drops the cache when that
 * asset is destroyed, so the next access reloads it; ThemeInfo picks themes by index into data.
 */
using UnityEngine;

[CreateAssetMenu(fileName="ThemeSet")]
public class ThemeInfoSet : ScriptableObject {
    [Tooltip("The order of this array is usually important, and defines the corresponding object index. (eg. May be used by the saved game.)")]
    public ThemeInfo[] data;

#region Singleton
    private static ThemeInfoSet _instance = null;
    public static ThemeInfoSet instance {
        get {
            if (_instance == null) {
                _instance = Resources.Load<ThemeInfoSet>(Global.ResourceRoot + "/ThemeSet");
            }
            return _instance;
        }
    }

    void OnDestroy() {
        if (_instance == this) _instance = null;
    }
#endregion
}
