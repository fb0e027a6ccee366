using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings, opened from the start and game over screens. Back (or the gamepad BACK button)
/// returns to the screen that opened it, also after a visit to the credits.
/// </summary>
public class SettingsScreen : MonoBehaviour
{
    private Button backButton;
    private HUDManager.Screen returnScreen = HUDManager.Screen.Start;

    private void Awake()
    {
        backButton = transform.Find("Back").GetComponent<Button>();
        backButton.onClick.AddListener(Back);

        transform.Find("Credits").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            HUDManager.instance.GoToScreen(HUDManager.Screen.Credits);
        });
    }

    private void OnEnable()
    {
        // The credits return here, so they are not the screen to go back to.
        if (HUDManager.instance.GetLastScreen() != HUDManager.Screen.Credits)
        {
            returnScreen = HUDManager.instance.GetLastScreen();
        }
        Gamepad.SetFirstButtonForNavigation(backButton);
    }

    private void Update()
    {
        if (Gamepad.GetButtonDown(Gamepad.Button.BACK))
        {
            Back();
        }
    }

    private void Back()
    {
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
        HUDManager.instance.GoToScreen(returnScreen);
    }
}
