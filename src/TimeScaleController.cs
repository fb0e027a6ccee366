using UnityEngine;

/// <summary>
/// Slows time while the slow button is held and speeds it up while the fast one is, as the crash
/// screen's TimeControlButtons (or the gamepad, through CrashScreen) say. Slow wins when both are
/// held.
/// </summary>
public class TimeScaleController : MonoBehaviour
{
    public static TimeScaleController instance;

    public float slowTimeScale = 0.25f;
    public float fastTimeScale = 2f;

    bool slowHeld;
    bool fastHeld;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        TimeControlButton.onSlowButtonDown += SlowButtonDown;
        TimeControlButton.onSlowButtonUp += SlowButtonUp;
        TimeControlButton.onFastButtonDown += FastButtonDown;
        TimeControlButton.onFastButtonUp += FastButtonUp;
    }

    void OnDisable()
    {
        TimeControlButton.onSlowButtonDown -= SlowButtonDown;
        TimeControlButton.onSlowButtonUp -= SlowButtonUp;
        TimeControlButton.onFastButtonDown -= FastButtonDown;
        TimeControlButton.onFastButtonUp -= FastButtonUp;
    }

    public void SlowButtonDown()
    {
        SetHeld(ref slowHeld, true);
    }

    public void SlowButtonUp()
    {
        SetHeld(ref slowHeld, false);
    }

    public void FastButtonDown()
    {
        SetHeld(ref fastHeld, true);
    }

    public void FastButtonUp()
    {
        SetHeld(ref fastHeld, false);
    }

    /// <summary>
    /// Each change of a button's state sets the time scale; a release of a button not held (the
    /// crash screen sends those every frame) leaves the time scale alone.
    /// </summary>
    void SetHeld(ref bool held, bool value)
    {
        if (held == value)
            return;
        held = value;
        ApplyTimeScale();
    }

    void ApplyTimeScale()
    {
        Time.timeScale = slowHeld ? slowTimeScale : (fastHeld ? fastTimeScale : 1f);
    }
}
