using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a full-screen black image in and out over screen and scene changes. It makes its own
/// canvas on first use and is kept across scene loads.
/// </summary>
public class Fader : MonoBehaviour
{
    private static Fader _instance;

    public static Fader instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject faderObject = new GameObject("Fader");
                DontDestroyOnLoad(faderObject);
                _instance = faderObject.AddComponent<Fader>();
            }
            return _instance;
        }
    }

    private Image image;
    private float level;

    private bool fading;
    private float fromLevel;
    private float toLevel;
    private float duration;
    private float elapsed;
    private bool unscaledTime;
    private Action onComplete;

    private void Awake()
    {
        Canvas canvas = gameObject.AddComponent<Canvas>();
        canvas.sortingOrder = short.MaxValue;

        // Stretched over the whole canvas.
        GameObject imageObject = new GameObject("Image");
        RectTransform rect = imageObject.AddComponent<RectTransform>();
        rect.SetParent(transform, false);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        image = imageObject.AddComponent<Image>();

        SetFadeLevel(0);
    }

    /// <summary>
    /// Fades from the current level to clear, then calls onComplete.
    /// </summary>
    public void FadeIn(float duration, bool unscaledTime, Action onComplete)
    {
        StartFade(0f, duration, unscaledTime, onComplete);
    }

    /// <summary>
    /// Fades from the current level to black, calls onComplete (which switches the screen or loads
    /// a scene), then fades back to clear over the same time unless onComplete started a fade.
    /// </summary>
    public void FadeOut(float duration, bool unscaledTime, Action onComplete)
    {
        StartFade(1f, duration, unscaledTime, onComplete);
    }

    /// <summary>
    /// Sets the image's opacity at once: 0 is clear, 1 is black.
    /// </summary>
    public void SetFadeLevel(float level)
    {
        this.level = Mathf.Clamp01(level);
        image.color = new Color(0f, 0f, 0f, this.level);
        // A clear fader is switched off so it does not take the clicks meant for the screen below.
        image.enabled = this.level > 0f;
    }

    private void StartFade(float target, float duration, bool unscaledTime, Action onComplete)
    {
        fading = true;
        fromLevel = level;
        toLevel = target;
        this.duration = duration;
        elapsed = 0f;
        this.unscaledTime = unscaledTime;
        this.onComplete = onComplete;
    }

    private void Update()
    {
        if (!fading)
        {
            return;
        }

        elapsed += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        SetFadeLevel(Mathf.Lerp(fromLevel, toLevel, t));

        if (t >= 1f)
        {
            fading = false;
            // Cleared before the call, which may start the next fade (or load a scene).
            Action callback = onComplete;
            onComplete = null;
            if (callback != null)
            {
                callback();
            }

            // The start button's fade out switches to the game screen, which never fades itself
            // in, so a fade out ends by clearing again; a screen that fades in replaces this.
            if (!fading && toLevel > 0f)
            {
                StartFade(0f, duration, unscaledTime, null);
            }
        }
    }
}
