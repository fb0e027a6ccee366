using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One purchase pack's title, description and items. Back closes it and shows again the screens
/// that were showing when it opened.
/// </summary>
public class PackContentsScreen : MonoBehaviour
{
    private Text titleText;
    private Text descriptionText;
    private Text itemsText;
    private Button backButton;

    private GameObject[] returnScreens = new GameObject[0];

    private void Awake()
    {
        Transform root = transform;
        titleText = root.Find("Title").GetComponent<Text>();
        descriptionText = root.Find("Description").GetComponent<Text>();
        itemsText = root.Find("Items").GetComponent<Text>();
        backButton = root.Find("Back").GetComponent<Button>();
        backButton.onClick.AddListener(() =>
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
            Close();
        });
    }

    public void Show(PurchasePacks.Pack pack, GameObject[] returnScreens)
    {
        // Activated first: the screen starts hidden, so this is where its Awake runs.
        gameObject.SetActive(true);
        this.returnScreens = returnScreens;

        titleText.text = pack.title;
        descriptionText.text = pack.description;

        string[] labels = new string[pack.productIDs.Length];
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i] = GetItemLabel(pack.productIDs[i]);
        }
        itemsText.text = string.Join("\n", labels);

        Gamepad.SetFirstButtonForNavigation(backButton);
    }

    private void Update()
    {
        if (Gamepad.GetButtonDown(Gamepad.Button.BACK))
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
            Close();
        }
    }

    private void Close()
    {
        gameObject.SetActive(false);
        foreach (GameObject screen in returnScreens)
        {
            screen.SetActive(true);
        }
        returnScreens = new GameObject[0];
    }

    /// <summary>
    /// The label of the vehicle or costume with this store ID; other items show their ID.
    /// </summary>
    private static string GetItemLabel(string productID)
    {
        foreach (VehicleInfo vehicle in VehicleInfoSet.instance.data)
        {
            if (vehicle.id == productID)
            {
                return vehicle.label;
            }
        }
        foreach (CostumeItemInfo costume in CostumeInfoSet.instance.data)
        {
            if (costume.id == productID)
            {
                return costume.label;
            }
        }
        return productID;
    }
}
