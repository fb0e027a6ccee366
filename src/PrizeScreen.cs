using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opened by the game over screen's prize banner: spends the prize's coins on one of the locked
/// vehicles and costumes that coins can buy, picked at random, and shows its name. Back (or the
/// gamepad BACK button) returns to the game over screen.
/// </summary>
public class PrizeScreen : MonoBehaviour
{
    private const int PRIZE_COST = 100;

    private Button backButton;
    private Text nameText;

    private void Awake()
    {
        nameText = transform.Find("Name").GetComponent<Text>();
        backButton = transform.Find("Back").GetComponent<Button>();
        backButton.onClick.AddListener(Back);
    }

    private void OnEnable()
    {
        ClaimPrize();
        Gamepad.SetFirstButtonForNavigation(backButton);
    }

    private void Update()
    {
        if (Gamepad.GetButtonDown(Gamepad.Button.BACK))
        {
            Back();
        }
    }

    private void ClaimPrize()
    {
        int[] cars = GameData.GetEligiblePrizeCars();
        int[] costumes = GameData.GetEligiblePrizeCostumes();
        int pick = Random.Range(0, cars.Length + costumes.Length);

        GameData.SpendCoinsOnProduct(PRIZE_COST);
        if (pick < cars.Length)
        {
            GameData.SetVehicleUnlocked(cars[pick]);
            nameText.text = VehicleInfoSet.instance.data[cars[pick]].label;
        }
        else
        {
            int costume = costumes[pick - cars.Length];
            GameData.SetCostumeUnlocked(costume);
            nameText.text = CostumeInfoSet.instance.GetCostume(costume).label;
        }
        GameData.Save();
    }

    private void Back()
    {
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
        HUDManager.instance.GoToScreen(HUDManager.Screen.GameOver);
    }
}
