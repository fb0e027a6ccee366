using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers a free trial of a locked vehicle between runs. Trying it opens the showroom on that
/// vehicle, where its trial is earned with a rewarded video; declining goes on with the restart.
/// </summary>
public class VehicleTrialScreen : MonoBehaviour
{
    private static int offeredVehicle = -1;

    private Text nameText;
    private Button tryButton;
    private Button noThanksButton;

    /// <summary>
    /// Picks the vehicle to offer. False when there is none, or no rewarded video to earn the
    /// trial with.
    /// </summary>
    public static bool SetupTrialOffer()
    {
        if (!AdMediation.IsRewardedVideoAvailable())
        {
            return false;
        }

        List<int> lockedVehicles = new List<int>();
        for (int i = 0; i < VehicleInfoSet.instance.data.Length; i++)
        {
            if (!GameData.GetVehicleAvailable(i))
            {
                lockedVehicles.Add(i);
            }
        }
        if (lockedVehicles.Count == 0)
        {
            return false;
        }

        offeredVehicle = lockedVehicles[Random.Range(0, lockedVehicles.Count)];
        return true;
    }

    private void Awake()
    {
        nameText = transform.Find("Name").GetComponent<Text>();

        tryButton = transform.Find("Try").GetComponent<Button>();
        tryButton.onClick.AddListener(() =>
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            EnableInteraction(false);
            VehicleScreen.showThisVehicle = offeredVehicle;
            GameManager.instance.LoadVehicleSelectionScene(true);
        });

        noThanksButton = transform.Find("NoThanks").GetComponent<Button>();
        noThanksButton.onClick.AddListener(() =>
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            EnableInteraction(false);
            GameManager.instance.Restart(false, true);
        });
    }

    private void OnEnable()
    {
        nameText.text = VehicleInfoSet.instance.data[offeredVehicle].label;
        EnableInteraction(true);
        Gamepad.SetFirstButtonForNavigation(tryButton);
    }

    private void EnableInteraction(bool enable)
    {
        tryButton.interactable = enable;
        noThanksButton.interactable = enable;
    }
}
