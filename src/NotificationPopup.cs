using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a message from the publisher's server until it is closed with its button or BACK.
/// </summary>
public class NotificationPopup : MonoBehaviour
{
    private void Awake()
    {
        transform.Find("Dialog/Confirm").GetComponent<Button>().onClick.AddListener(Close);
    }

    public void Show(string message)
    {
        // Activated first, so a popup that starts inactive is set up before its text is set.
        gameObject.SetActive(true);
        transform.Find("Dialog/Text").GetComponent<Text>().text = message;
    }

    private void Close()
    {
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (Gamepad.GetButtonDown(Gamepad.Button.BACK))
        {
            Close();
        }
    }
}
