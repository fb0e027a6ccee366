using UnityEngine;

/// <summary>
/// Moves its object to and fro about where it stood when enabled, and puts it back when disabled.
/// </summary>
public class OscillatingMover : MonoBehaviour
{
    /// <summary>
    /// The farthest offset from the rest position, in local space.
    /// </summary>
    public Vector3 amplitude = new Vector3(0f, 8f, 0f);

    /// <summary>
    /// Seconds for one full swing there and back.
    /// </summary>
    public float period = 1f;

    private Vector3 restPosition;
    private float time;

    private void OnEnable()
    {
        restPosition = transform.localPosition;
        time = 0f;
    }

    private void OnDisable()
    {
        transform.localPosition = restPosition;
    }

    private void Update()
    {
        // Unscaled time keeps the swing steady while the game's time scale is slowed.
        time += Time.unscaledDeltaTime;
        transform.localPosition = restPosition + amplitude * Mathf.Sin(time * 2f * Mathf.PI / period);
    }
}
