using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's input layer for gamepads and the Android back key, over the engine's Input.
/// </summary>
public static class Gamepad
{
    public enum Button
    {
        BACK,
        SCREENSHOT,
        ACTION,
        MENU,
        CAMERA
    }

    /// <summary>
    /// Indexed by Button. BACK is Android's back key (Escape in Unity); the others are pad buttons.
    /// </summary>
    private static readonly KeyCode[] buttonKeys = new KeyCode[]
    {
        KeyCode.Escape,
        KeyCode.JoystickButton2,
        KeyCode.JoystickButton0,
        KeyCode.JoystickButton7,
        KeyCode.JoystickButton3
    };

    public static bool bListenForDraranorSecretCode = false;

    private static bool usingGamepad = false;

    public static bool GetButtonDown(Button button)
    {
        UpdateInputMode();
        return Input.GetKeyDown(buttonKeys[(int)button]);
    }

    public static bool GetButtonUp(Button button)
    {
        UpdateInputMode();
        return Input.GetKeyUp(buttonKeys[(int)button]);
    }

    /// <summary>
    /// True from the press of a pad button until the next touch or click.
    /// </summary>
    public static bool UsingGamepad()
    {
        UpdateInputMode();
        return usingGamepad;
    }

    private static void UpdateInputMode()
    {
        if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
        {
            usingGamepad = false;
            return;
        }

        // Starts at 1: the back key is on every phone, so it does not mean a pad is in use.
        for (int i = 1; i < buttonKeys.Length; i++)
        {
            if (Input.GetKeyDown(buttonKeys[i]))
            {
                usingGamepad = true;
            }
        }
    }

    public static GameObject GetCurrentlySelected()
    {
        return EventSystem.current.currentSelectedGameObject;
    }

    public static void SetFirstButtonForNavigation(UnityEngine.UI.Button button)
    {
        if (UsingGamepad())
        {
            button.Select();
        }
    }

    /// <summary>
    /// Links the interactable buttons of a row left and right in order, skipping the others.
    /// </summary>
    public static void LinkButtonsHorizontally(UnityEngine.UI.Button[] buttons)
    {
        UnityEngine.UI.Button previous = null;
        for (int i = 0; i < buttons.Length; i++)
        {
            if (!buttons[i].interactable)
            {
                continue;
            }

            Navigation navigation = buttons[i].navigation;
            navigation.mode = Navigation.Mode.Explicit;
            navigation.selectOnLeft = previous;
            navigation.selectOnRight = null;
            buttons[i].navigation = navigation;

            if (previous != null)
            {
                Navigation previousNavigation = previous.navigation;
                previousNavigation.selectOnRight = buttons[i];
                previous.navigation = previousNavigation;
            }
            previous = buttons[i];
        }
    }
}
