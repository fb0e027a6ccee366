using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple class just to loop colours between two fixed values using Mathf.PingPong
/// </summary>
public class ImageColourCycle : MonoBehaviour
{
    Image image;

    public Color colorStart = Color.red;
    public Color colorEnd = Color.green;
    public float duration = 1.0f;

    void Awake()
    {
        image = GetComponent<Image>();
    }

    /// <summary>
    /// Unscaled time keeps the cycle running while the game is paused. The duration must be
    /// non-zero.
    /// </summary>
    void Update()
    {
        float t = Mathf.PingPong(Time.unscaledTime, duration) / duration;
        image.color = Color.Lerp(colorStart, colorEnd, t);
    }
}
