using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The present (or, in the present season, the gift) that is due at the end of a run. Collecting
/// it (or the gamepad BACK button) gives its coins, starts the countdown to the next one, saves
/// and goes on to the game over screen.
/// </summary>
public class PresentCollectScreen : MonoBehaviour
{
    private Button collectButton;

    private void Awake()
    {
        collectButton = transform.Find("Collect").GetComponent<Button>();
        collectButton.onClick.AddListener(Collect);
    }

    private void OnEnable()
    {
        Gamepad.SetFirstButtonForNavigation(collectButton);
    }

    private void Update()
    {
        if (Gamepad.GetButtonDown(Gamepad.Button.BACK))
        {
            Collect();
        }
    }

    private void Collect()
    {
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.PresentAwardMedium);
        GameData.CollectPresent();
        GameData.Save();
        HUDManager.instance.GoToScreen(HUDManager.Screen.GameOver);
    }
}
