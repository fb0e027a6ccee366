using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers an item for coins and/or through the store. The result is 1 for coins, 2 for the store
/// and 0 for cancel; the dialog hides itself before calling back.
/// </summary>
public class PurchaseDialog : MonoBehaviour
{
    private const int RESULT_CANCEL = 0;
    private const int RESULT_COINS = 1;
    private const int RESULT_STORE = 2;

    private Text labelText;
    private Button coinsButton;
    private Text coinsText;
    private Button storeButton;
    private Text storeText;
    private Button cancelButton;

    private Action<int> onResult;

    private void Awake()
    {
        Transform root = transform;
        labelText = root.Find("Label").GetComponent<Text>();

        coinsButton = root.Find("Coins").GetComponent<Button>();
        coinsText = root.Find("Coins/Text").GetComponent<Text>();
        coinsButton.onClick.AddListener(() => Close(RESULT_COINS));

        storeButton = root.Find("Store").GetComponent<Button>();
        storeText = root.Find("Store/Text").GetComponent<Text>();
        storeButton.onClick.AddListener(() => Close(RESULT_STORE));

        cancelButton = root.Find("Cancel").GetComponent<Button>();
        cancelButton.onClick.AddListener(() => Close(RESULT_CANCEL));
    }

    public void Show(bool purchasableWithCoins, bool availableViaStore, int coinsCost, string storePrice, string label, Action<int> onResult)
    {
        // Activated first: the dialog starts hidden, so this is where its Awake runs.
        gameObject.SetActive(true);
        this.onResult = onResult;

        labelText.text = label;
        coinsButton.gameObject.SetActive(purchasableWithCoins);
        coinsText.text = coinsCost.ToString();
        storeButton.gameObject.SetActive(availableViaStore);
        storeText.text = storePrice;

        Gamepad.SetFirstButtonForNavigation(cancelButton);
    }

    private void Close(int result)
    {
        gameObject.SetActive(false);

        Action<int> callback = onResult;
        onResult = null;
        if (callback != null)
        {
            callback(result);
        }
    }
}
