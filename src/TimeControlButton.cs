/*
 * Turns pointer presses on a UI element into static press and release events for the slow or fast
 * direction, chosen by the inspector field. The events are static, so every instance broadcasts to
 * the same subscribers. The buttonDown flag tracks a press that has not been released yet. If the
 * object is disabled during a press, OnDisable still raises the matching release event, so
 * listeners are not left in a pressed state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TimeControlButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Direction direction;

    /// <summary>
    /// Set on press and cleared on release, so OnDisable knows whether a release event is still
    /// owed.
    /// </summary>
    private bool buttonDown;

    public delegate void SlowButtonDown();

    /// <summary>
    /// The events are shared by all instances, so a listener cannot tell which button raised them.
    /// </summary>
    public static event SlowButtonDown onSlowButtonDown;

    public delegate void SlowButtonUp();

    public static event SlowButtonUp onSlowButtonUp;

    public delegate void FastButtonDown();

    public static event FastButtonDown onFastButtonDown;

    public delegate void FastButtonUp();

    public static event FastButtonUp onFastButtonUp;

    public enum Direction
    {
        Slow,
        Fast
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        switch (direction)
        {
            case Direction.Slow:
                // The null check is needed because raising an event with no subscribers throws a
                // NullReferenceException.
                if (onSlowButtonDown != null)
                    onSlowButtonDown();
                break;
            case Direction.Fast:
                if (onFastButtonDown != null)
                    onFastButtonDown();
                break;
            default:
                break;
        }

        buttonDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        switch (direction)
        {
            case Direction.Slow:
                if (onSlowButtonUp != null)
                    onSlowButtonUp();
                break;
            case Direction.Fast:
                if (onFastButtonUp != null)
                    onFastButtonUp();
                break;
            default:
                break;
        }

        buttonDown = false;
    }

    private void OnDisable()
    {
        // Sends the release only when a press is outstanding, so disabling an idle button raises
        // nothing.
        if (buttonDown)
        {
            switch (direction)
            {
                case Direction.Slow:
                    if (onSlowButtonUp != null)
                        onSlowButtonUp();
                    break;
                case Direction.Fast:
                    if (onFastButtonUp != null)
                        onFastButtonUp();
                    break;
                default:
                    break;
            }

            buttonDown = false;
        }
    }
}
