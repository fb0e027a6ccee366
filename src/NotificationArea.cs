using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's area for the publisher's notices.
/// </summary>
public class NotificationArea : MonoBehaviour
{
    public void EnableInteraction(bool enable)
    {
        foreach (Button button in GetComponentsInChildren<Button>(true))
        {
            button.interactable = enable;
        }
    }
}
