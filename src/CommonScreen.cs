using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The overlay shared by all HUD screens: the distance of the run and the screen effects of the
/// abilities in use.
/// </summary>
public class CommonScreen : MonoBehaviour
{
    public static CommonScreen instance;

    public Text distanceLabel;

    /// <summary>
    /// Indexed by Vehicle.Ability (Missiles to Hourglass); each is named after its ability under
    /// EffectUI.
    /// </summary>
    private GameObject[] effects = new GameObject[5];

    private void Awake()
    {
        instance = this;

        distanceLabel = transform.Find("Distance").GetComponent<Text>();

        for (int i = 0; i < effects.Length; i++)
        {
            effects[i] = transform.Find("EffectUI/" + (Vehicle.Ability)i).gameObject;
            effects[i].SetActive(false);
        }
    }

    private void OnEnable()
    {
        VehicleAbilityManager.onPickupStatusChanged += ShowEffect;
    }

    private void OnDisable()
    {
        VehicleAbilityManager.onPickupStatusChanged -= ShowEffect;
    }

    private void ShowEffect(Vehicle.Ability ability, bool isOn)
    {
        effects[(int)ability].SetActive(isOn);
    }

    /// <summary>
    /// Hides every ability effect, as at the end of a run.
    /// </summary>
    public void CloseEffectUI()
    {
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].SetActive(false);
        }
    }

    private void Update()
    {
        // The distance counts only while the run is on screen; it keeps its last value over the
        // crash and pause screens, and the start screen clears it.
        if (HUDManager.instance.GetCurrentScreen() == HUDManager.Screen.Game)
        {
            distanceLabel.text = GameData.travelledDistance.ToString("F0");
        }
    }
}
