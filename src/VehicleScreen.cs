/*
 * Drives the vehicle selection screen, where the player browses four rows (standard, premium,
 * special and owned vehicles). From there the player can use a vehicle, buy it with coins or store
 * money, or try it by watching a rewarded ad. Awake wires the buttons to handlers, and Start fades
 * in, fills categorySet, picks the starting vehicle and asks the store for prices asynchronously.
 * The selection lives in category, selection and categorySelection, and UpdateState turns that
 * into currentVehicle and refreshes every display element. Interaction stays off while
 * inTransition or isTransacting holds, and leaving goes through ReturnToMain, which fades out and
 * loads the main scene.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VehicleScreen : MonoBehaviour
{
    /// <summary>
    /// Listed in the same order as the category indices 0 to 3. Awake copies them into the category
    /// containers, and SetCategory uses them for the car name background.
    /// </summary>
    public Color standardBGColor = Color.green;
    public Color premiumBGColor = Color.yellow;
    public Color specialBGColor = Color.red;
    public Color mycarsBGColor = Color.blue;

    public Color standardBGHighlightedColor = Color.green;
    public Color premiumBGHighlightedColor = Color.yellow;
    public Color specialBGHighlightedColor = Color.red;
    public Color mycarsBGHighlightedColor = Color.blue;

    private Text label;
    private GameObject hearseNote;

    private VehicleInfoSet vehicles;

    /// <summary>
    /// A value of -1 means nothing is selected yet; UpdateState returns early while either field is
    /// negative.
    /// </summary>
    private int category = -1;
    private int selection = -1;
    /// <summary>
    /// An index into vehicles.data, derived by UpdateState from categorySet[category][selection].
    /// </summary>
    private int currentVehicle = -1;

    /// <summary>
    /// For each row, the vehicle indices in display order. categorySelection remembers the last
    /// position in each row, so switching back to a row restores where the player was.
    /// </summary>
    private int[][] categorySet = new int[CATEGORY_COUNT][];
    private int[] categorySelection = new int[CATEGORY_COUNT];

    private Button useButton, buyButton;
    private Button backButton;
    private Button nextButton;
    private Button prevButton;

    private const int CATEGORY_COUNT = 4;
    private Button[] categoryButtons;
    private SelectionCategoryContainer[] selectionCategoryContainers;

    private GameObject buyButtonObj;
    private GameObject useButtonObj;

    private Text orderText;
    private Text priceText;

    private GameObject transactionStatus;
    private Text transactionStatusText;

    private GameObject specialWindow;
    private CopyTransform selectionHighlight;
    private Image carNameBG;

    /// <summary>
    /// Store price strings indexed by vehicle index. The array is null until Start creates it, and
    /// entries the store did not return stay null, which UpdateState and OnBuyClicked read as not
    /// for sale.
    /// </summary>
    private string[] prices;

    /// <summary>
    /// Starts true so nothing reacts before the fade-in callback in Start clears it.
    /// </summary>
    private bool inTransition = true;
    private bool isTransacting = false;

    private GameObject trialNoteObject;
    private GameObject availabilityNote;
    /// <summary>
    /// Stays false until prices arrive, so a vehicle is not reported unavailable just because
    /// prices are still loading.
    /// </summary>
    private bool bShouldShowAvailabilityNote = false;
    private GameObject trialButtonBanner;
    private Button trialButton;
    private const string TRIAL_AD_PLACEMENT_NAME = "IAP_Store";
    /// <summary>
    /// Decides which button SetFirstButton focuses. It starts from the trial state and is set once
    /// the purchase dialog returns a result.
    /// </summary>
    private bool bPostTrial;
    private float trialButtonScale = 1.0f;

    PurchaseDialog purchaseDialog;

    private GameObject packTab;
    private Button goToPack;
    private PackContentsScreen packContentsScreen;
    private AllPacksScreen allPacksScreen;
    private string currentVehiclePackID = null;

    private GameObject bonusCoinsBox;
    private Text bonusCoinsBoxText;

    public VehicleForcedCostumePreview forcedCostumeManager;

    /// <summary>
    /// A one-shot request, set by the deep link handler, for which vehicle to show; Start consumes
    /// it and resets it to -1.
    /// </summary>
    public static int showThisVehicle = -1;

    private void Awake()
    {
        Transform root = transform;
        hearseNote = root.Find("HearseNote").gameObject;
        selectionHighlight = root.Find("SelectionHighlight").GetComponent<CopyTransform>();
        specialWindow = root.Find("SpecialWindow").gameObject;

        bonusCoinsBox = transform.Find("SpecialWindow/Coins").gameObject;
        bonusCoinsBoxText = transform.Find("SpecialWindow/Coins/Text").GetComponent<Text>();

        label = root.Find("CarName").GetComponent<Text>();
        carNameBG = root.Find("CarNameBG").GetComponent<Image>();

        backButton = root.Find("Back").GetComponent<Button>();
        backButton.onClick.AddListener(OnBackClicked);

        nextButton = root.Find("Next").GetComponent<Button>();
        // Wraps forward: in a row of five, selection 4 becomes (4 + 1) % 5 = 0.
        nextButton.onClick.AddListener(() =>
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            selection = (selection + 1) % categorySet[category].Length;
            // Browsing away hides the trial-over note, which also lets ToggleTransactionStatusText
            // show the trial banner again.
            trialNoteObject.SetActive(false);
            UpdateState();
        });

        prevButton = root.Find("Previous").GetComponent<Button>();
        prevButton.onClick.AddListener(() =>
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            // Wraps backward: selection 0 becomes Length - 1, for example 4 in a row of five.
            selection = selection > 0 ? selection - 1 : categorySet[category].Length - 1;
            trialNoteObject.SetActive(false);
            UpdateState();
        });

        // The array order must match the category indices used by categorySet, categorySelection
        // and the colour tables.
        categoryButtons = new Button[] {
            root.Find("StandardButton").GetComponent<Button>(),
            root.Find("PremiumButton").GetComponent<Button>(),
            root.Find("SpecialButton").GetComponent<Button>(),
            root.Find("MycarsButton").GetComponent<Button>()
        };

        selectionCategoryContainers = new SelectionCategoryContainer[] {
            root.Find("StandardButton").GetComponent<SelectionCategoryContainer>(),
            root.Find("PremiumButton").GetComponent<SelectionCategoryContainer>(),
            root.Find("SpecialButton").GetComponent<SelectionCategoryContainer>(),
            root.Find("MycarsButton").GetComponent<SelectionCategoryContainer>()
        };
        selectionCategoryContainers[0].BGColor = standardBGColor;
        selectionCategoryContainers[0].BGHighlightedColor = standardBGHighlightedColor;
        selectionCategoryContainers[1].BGColor = premiumBGColor;
        selectionCategoryContainers[1].BGHighlightedColor = premiumBGHighlightedColor;
        selectionCategoryContainers[2].BGColor = specialBGColor;
        selectionCategoryContainers[2].BGHighlightedColor = specialBGHighlightedColor;
        selectionCategoryContainers[3].BGColor = mycarsBGColor;
        selectionCategoryContainers[3].BGHighlightedColor = mycarsBGHighlightedColor;

        // GetCategoryClickHandler gives each listener its own copy of the index rather than
        // sharing the loop variable.
        for (int i = 0; i < CATEGORY_COUNT; i++)
            categoryButtons[i].onClick.AddListener(GetCategoryClickHandler(i));

        useButtonObj = root.Find("Use").gameObject;
        useButton = useButtonObj.GetComponent<Button>();
        useButton.onClick.AddListener(OnUseClicked);

        buyButtonObj = root.Find("Buy").gameObject;
        buyButton = buyButtonObj.GetComponent<Button>();
        buyButton.onClick.AddListener(OnBuyClicked);

        orderText = root.Find("Order").GetComponent<Text>();
        priceText = buyButtonObj.transform.GetChild(0).GetComponent<Text>();

        trialNoteObject = root.Find("TrialNote").gameObject;
        trialButtonBanner = root.Find("TrialBanner").gameObject;
        trialButton = trialButtonBanner.GetComponentInChildren<Button>();
        trialButton.onClick.AddListener(() =>
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            // The ad is shown only when one is ready; otherwise the click just plays the sound.
            // The game is muted and interaction disabled until OnTrialAdReward or OnTrialAdClosed
            // runs.
            if (AdMediation.IsRewardedVideoAvailable())
            {
                GameManager.MuteGame();
                EnableInteraction(false);
                AdMediation.ShowRewardedVideo(OnTrialAdReward, OnTrialAdClosed, TRIAL_AD_PLACEMENT_NAME, "Trial", 1);
            }
        });

        purchaseDialog = root.Find("PurchaseDialog").GetComponent<PurchaseDialog>();

        Transform tst = root.Find("TransactionStatus");
        transactionStatus = tst.gameObject;
        transactionStatusText = tst.GetChild(0).GetComponent<Text>();

        // Before any trial or purchase, gamepad focus starts on Back; see SetFirstButton.
        bPostTrial = GameData.IsTrialComplete();

        availabilityNote = root.Find("AvailabilityNote").gameObject;
        availabilityNote.SetActive(false);

        // Get the star gazer sky box going. Restore it when leaving or if the user cancels out of purchase/hits back.
        SkyboxRenderer.ApplySkybox(0);
        ThemeInfoSet.instance.data[0].ApplyAmbientLightSettings();

        // The pack screens are siblings of this screen under the same parent.
        packContentsScreen = transform.parent.Find("PackContentsScreen").GetComponent<PackContentsScreen>();
        allPacksScreen = transform.parent.Find("AllPacksScreen").GetComponent<AllPacksScreen>();

        packTab = root.Find("PackWindow").gameObject;
        goToPack = packTab.transform.Find("Button").GetComponent<Button>();
        goToPack.onClick.AddListener(GoToPack);
    }

    private void Start()
    {
        // Interaction stays off during the fade-in. The callback re-enables it only if no
        // transaction started in the meantime.
        inTransition = true;
        isTransacting = false;
        EnableInteraction(false);
        Fader.instance.FadeIn(0.15f, true, () =>
        {
            inTransition = false;
            EnableInteraction(!inTransition && !isTransacting);
        });

        vehicles = VehicleInfoSet.instance;

        // The rows must be filled before the index lookups below search them.
        PopulateCarCategories();

        // If the player is currently availing a free trial, show that vehicle.
        // Otherwise, show the player their (inflexible) primary vehicle UNLESS showThisVehicle has been set.
        // (If so, use that vehicle once.)
        int targetVehicle = GameData.GetVehicle();
        trialNoteObject.SetActive(false);
        if (GameData.IsTrialComplete())
        {
            // A finished trial takes priority over showThisVehicle, so the expired trial vehicle
            // is shown along with its note.
            targetVehicle = GameData.GetTrialVehicle();
            trialNoteObject.SetActive(true); // Tell them this trial's over, bucko.
        }
        else if (showThisVehicle >= 0)
        {
            targetVehicle = showThisVehicle;
        }

        // Cleared so the deep link request applies to this one visit only.
        showThisVehicle = -1;

        // Preselect the primary vehicle in the owned cars row.
        int primaryVehicle = GameData.GetPrimaryVehicle();
        // FindIndex gives -1 when the primary vehicle is not in the owned row.
        categorySelection[3] = Array.FindIndex(categorySet[3], (idx) => idx == primaryVehicle);

        // Categorize the targeted vehicle.
        VehicleInfo autoCar = vehicles.data[targetVehicle];
        // Special outranks premium, so a vehicle flagged as both goes to row 2. The owned row (3)
        // is never the starting row.
        int cat = (autoCar.special) ? 2 : (autoCar.premium ? 1 : 0);

        // Set the showtime auto category to the appropriate vehicle row.
        categorySelection[cat] = Array.FindIndex(categorySet[cat], (idx) => idx == targetVehicle);
        // Category is still -1 here, so no previous selection is saved.
        SetCategory(cat, false);

        // Get prices from store
        int count = vehicles.data.Length;
        prices = new string[count];

        bShouldShowAvailabilityNote = false;
        string[] productIdentifiers = new string[count];
        for (int i = 0; i < count; ++i)
        {
            productIdentifiers[i] = vehicles.data[i].id;
        }
        // The callback may arrive after the scene has changed. Unity's overloaded equality makes
        // this == null true for a destroyed component, so the callback stops there.
        StoreManager.GetStoreProducts(productIdentifiers, (products) =>
            {
                if (this == null) //we changed the screen already
                    return;
                for (int i = 0; i < count; ++i)
                {
                    string id = vehicles.data[i].id;
                    // Only products the store returned receive a price; the others stay null and
                    // count as not for sale.
                    if (products.ContainsKey(id))
                        prices[i] = products[id].price;
                }
                bShouldShowAvailabilityNote = true;
                UpdateState();
            });

        if (GameData.HasInAppPurchasedAnything())
        {
            transform.Find("PurchaseNote").gameObject.SetActive(false);
        }
    }

    private void PopulateCarCategories()
    {
        categorySet[0] = vehicles.standardSet;
        categorySet[1] = vehicles.premiumSet;
        categorySet[2] = vehicles.specialSet;
        // Rebuilt from current ownership, in the order of vehicles.data, so a new purchase shifts
        // positions in row 3.
        var allUnlockedVehicles = Array.FindAll(vehicles.data, (info) => GameData.GetVehicleAvailable(info.index));
        categorySet[3] = Array.ConvertAll(allUnlockedVehicles, (info) => info.index);
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps a hidden screen from handling
        // store updates.
        StoreManager.TransactionUpdateEvent += OnTransactionUpdate;

        // Hack work around to set default selected button
        // Due to a known problem about EventSystem + UGUI module version problem (UGUI v4.6.3+), its sendNavigationEvents initializes to true at game start
        // To workaround, setting the value consequently allow the first selected component to whatever we wish 
        SetFirstButton();
    }

    private void OnDisable()
    {
        StoreManager.TransactionUpdateEvent -= OnTransactionUpdate;
    }

    private void Update()
    {
        // Back on the gamepad is ignored during transitions, during transactions and while the
        // pack contents screen is open.
        if (!inTransition && !isTransacting)
        {
            if (!packContentsScreen.gameObject.activeSelf)
            {
                if (Gamepad.GetButtonDown(Gamepad.Button.BACK))
                {
                    OnBackClicked();
                }
            }
        }
    }

    private void FixedUpdate()
    {
        // Beat the banner bigger while it's being highlighted.
        float trialButtonScaleTargetScale = 1.0f;
        // Enlarges the banner only while it has gamepad focus and shrinks it while other buttons
        // do; without a gamepad it stays at 1.
        if (Gamepad.UsingGamepad())
        {
            if (Gamepad.GetCurrentlySelected() == trialButton.gameObject)
            {
                trialButtonScaleTargetScale = 1.125f;
            }
            else
            {
                trialButtonScaleTargetScale = 0.875f;
            }
        }
        else
        {
            trialButtonScaleTargetScale = 1.0f;
        }
        // Each fixed step closes 45% of the remaining gap. From 1.0 toward 1.125 the scale goes to
        // 1.05625, then 1.0871875, and so on.
        trialButtonScale += (trialButtonScaleTargetScale - trialButtonScale) * 0.45f;
        trialButtonBanner.transform.localScale = new Vector3(trialButtonScale, trialButtonScale, trialButtonScale);
    }

    /// <summary>
    /// Enable or disable user interaction. Necessary during transitions and store transactions.
    /// </summary>
    /// <param name="enable">True to enable, false to disable.</param>
    private void EnableInteraction(bool enable)
    {
        // The chained assignment gives all six buttons the same state.
        trialButton.interactable = prevButton.interactable = nextButton.interactable = backButton.interactable = useButton.interactable = buyButton.interactable = enable;

        foreach (Button button in categoryButtons)
            button.interactable = enable;

        // Focus is restored only when enabling, because disabled buttons cannot take focus.
        if (enable)
        {
            SetFirstButton();
        }
    }

    private void SetFirstButton()
    {
        // Before the trial or purchase flow, focus goes to Back. After it, focus goes to Use if
        // the current vehicle is owned, otherwise to Buy.
        Gamepad.SetFirstButtonForNavigation(bPostTrial ? (GameData.GetVehicleAvailable(currentVehicle) ? useButton : buyButton) : backButton);
    }

    private void SetCategory(int index, bool force = false)
    {
        // With force set, the caller's freshly written categorySelection entry is kept rather than
        // overwritten by the old position.
        if (!force && category >= 0)
            categorySelection[category] = selection; // Save current selection

        category = index;
        selection = categorySelection[category]; // Restore last selection

        // The colours are indexed by category, in the same order as categoryButtons.
        Color[] bgColors = { standardBGColor, premiumBGColor, specialBGColor, mycarsBGColor };
        carNameBG.color = bgColors[category];
        selectionHighlight.target = categoryButtons[category].transform;
        UpdateState();
    }

    private UnityAction GetCategoryClickHandler(int index)
    {
        // Each closure keeps the index it was created with.
        return () =>
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            SetCategory(index);
            trialNoteObject.SetActive(false);
        };
    }

    private void OnBackClicked()
    {
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);

        ReturnToMain();
    }

    private void OnUseClicked()
    {
        // Use does nothing for a vehicle the player does not own.
        if (!GameData.GetVehicleAvailable(currentVehicle))
            return;

        // Select but do not buy
        int prev = GameData.GetVehicle();
        // Save data changes only when the vehicle differs. Picking another vehicle cancels any
        // running trial.
        if (currentVehicle != prev)
        {
            GameData.CancelTrial();
            GameData.SetVehicle(currentVehicle);
            GameData.Save();
            Analytics.VehicleSelected(currentVehicle);
        }

        // Check whether this vehicle forces a driver on the player.
        VehicleInfo info = VehicleInfoSet.instance.data[currentVehicle];
        // Vehicles with a locked driver reset the saved costume with SetCostume(0, 0).
        if (info.HasLockedDriver())
        {
            GameData.SetCostume(0, 0);
            GameData.Save();
        }

        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);

        ReturnToMain();
    }

    private void ReturnToMain()
    {
        // Trash the vehicle we were just holding on to if this was a free trial.
        if (GameData.IsTrialComplete())
		{
			GameData.ClearTrialVehicle();
			GameData.Save();
		}

        // Transition back to the main screen.
        inTransition = true;
        EnableInteraction(false);
        Fader.instance.FadeOut(0.15f, true, () =>
        {
            // The next scene is configured and the skybox reloaded before the main scene is
            // loaded, all inside the fade-out callback.
            GameManager.ConfigureNextScene(false);
            SkyboxRenderer.LoadFromResources(-1, true);
            SceneManager.LoadScene(GameManager.mainScene); // scene 1 is always main in build order
        });
    }

    private void OnBuyClicked()
    {
        // Buy does nothing for a vehicle the player already owns.
        if (GameData.GetVehicleAvailable(currentVehicle))
            return;

        VehicleInfo info = vehicles.data[currentVehicle];

        // If we can't buy this through the store with real money, we can try with coins.
        // Check availability in store - may not be available for sale on an especially perverse platform.
        bool bAvailableViaStore = false;
        // The vehicle can be bought with money only when its store price is known; otherwise only
        // the coin route can be offered.
        if (prices != null && prices[info.index] != null)
        {
            bAvailableViaStore = true;
        }
        bool bPurchaseableWithCoins = info.GetCanPurchaseWithCoins();

        // The result code 1 means coins and 2 means store. Any other result only hides the trial
        // note, marks bPostTrial and plays the sound.
        purchaseDialog.Show(bPurchaseableWithCoins, bAvailableViaStore, info.GetCoinsCost(), bAvailableViaStore ? prices[info.index] : "ERROR", info.label, (result) =>
        {
            trialNoteObject.SetActive(false);
            bPostTrial = true;
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            if (result == 1)
            {
                CoinsForProductTransaction(info.index);
            }
            else if (result == 2)
            {
                StartTransaction(info.id);
            }
        });
    }

    public void GoToVehicle(int vehicleIndex)
    {
        VehicleInfo info = VehicleInfoSet.instance.data[vehicleIndex];
        // Categorised the same way as in Start. Force keeps the position just written, even when
        // this row is already the current one.
        int cat = (info.special) ? 2 : (info.premium ? 1 : 0);
        categorySelection[cat] = Array.FindIndex(categorySet[cat], (idx) => idx == vehicleIndex);
        SetCategory(cat, true);
    }

    private void GoToPack()
    {
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
        // The pack screen is asked to show the pack before this screen hides itself.
        allPacksScreen.GoToPack(currentVehiclePackID);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes the contents that would be affected if the vehicle availability state changed
    /// </summary>
    public void Refresh()
    {
        // Rebuilds the rows and redraws, but keeps the current category and position.
        PopulateCarCategories();
        UpdateState();
    }

    private void UpdateState()
    {
        if (category < 0 || selection < 0)
            return;

        // unlock button for enabled vehicles

        int previousVehicle = currentVehicle;
        // For example, category 1 with selection 2 picks the third entry of premiumSet.
        currentVehicle = categorySet[category][selection];

        VehicleInfo info = vehicles.data[currentVehicle];

        // The driver preview is rebuilt only when the vehicle changes, so repeated refreshes do
        // not instantiate the prefab again.
        if (previousVehicle != currentVehicle)
        {
            if (info.HasLockedDriver())
            {
                forcedCostumeManager.SetCostume(0, Instantiate(info.LoadLockedDriverPrefab()));
            }
            else
            {
                forcedCostumeManager.Clear();
            }
        }

        // Pack
        currentVehiclePackID = allPacksScreen.GetPackID(info.id);
        // The pack tab appears only when the vehicle belongs to a pack, and its text is filled
        // with the pack's name.
        if (!string.IsNullOrEmpty(currentVehiclePackID))
        {
            packTab.transform.Find("Text").GetComponent<Text>().text = string.Format(Translation.Get("pack.partof"), allPacksScreen.GetPackName(currentVehiclePackID));
            packTab.SetActive(true);
        }
        else
        {
            packTab.SetActive(false);
        }

        // Change the display window.
        orderText.text = string.Format("{0}/{1}", selection + 1, categorySet[category].Length);
        hearseNote.SetActive(info.index == 91); // ID of the hearse.

        // CarSelection may be absent; Unity's bool conversion also treats a destroyed instance as
        // absent.
        if (CarSelection.instance)
        {
            CarSelection.instance.SetCar(info.index);
        }

        label.text = info.label;

        if (info.special)
        {
            specialWindow.SetActive(true);
            SpecialWindow.selectedAbility = info.specialAbility;
        }
        else
        {
            specialWindow.SetActive(false);
        }

        if (info.bonusCoins > 0)
        {
            bonusCoinsBox.SetActive(true);
            bonusCoinsBoxText.text = string.Format(Translation.Get("costumes.coins"), info.bonusCoins);
        }
        else
        {
            bonusCoinsBox.SetActive(false);
        }

        bool bUnlocked = GameData.GetVehicleAvailable(info.index);
        // Counts as for sale only once prices exist and the store returned an entry for this
        // vehicle.
        bool bAvailableForSale = prices != null && prices[info.index] != null;
        // Store availability note, shown once prices are known and the vehicle has no store price.
        buyButtonObj.SetActive(!bUnlocked && bAvailableForSale);
        // The note appears only for a locked vehicle that has no price, and only after prices have
        // arrived.
        availabilityNote.SetActive(!bUnlocked && !bAvailableForSale && bShouldShowAvailabilityNote);
        useButtonObj.SetActive(bUnlocked);

        // Every refresh hides the status line first, then re-shows it only for a deferred
        // purchase.
        ToggleTransactionStatusText(false);
        string productIdentifier = info.id;
        // While the store holds a purchase as deferred, the Buy button is hidden so it cannot be
        // started again.
        if (!bUnlocked && StoreManager.IsTransactionDeferred(productIdentifier))
        {
            transactionStatusText.text = Translation.Get("iap.transactiondeferred");
            ToggleTransactionStatusText(true);
            buyButtonObj.SetActive(false);
        }
    }

    private void CoinsForProductTransaction(int vehicleIndex)
    {
        // A coin purchase shows the purchasing text for three seconds, then checks the balance as
        // it stands at that moment.
        isTransacting = true;
        EnableInteraction(false);
        ToggleTransactionStatusText(true);
        transactionStatusText.text = Translation.Get("iap.purchasing");

        Global.After(new WaitForSeconds(3.0f), () =>
        {
            isTransacting = false;
            // If a scene transition began during the wait, interaction stays off.
            EnableInteraction(!inTransition);
            VehicleInfo info = vehicles.data[vehicleIndex];
            // For example, a cost of 500 against 300 coins shows the not-enough message and spends
            // nothing.
            if (info.GetCoinsCost() > GameData.GetTotalCoinCount())
            {
                transactionStatusText.text = Translation.Get("coinsforcars.notenough");
            }
            else
            {
                transactionStatusText.text = Translation.Get("iap.purchasesuccessful");
                GameData.SpendCoinsOnProduct(info.GetCoinsCost());
                GameData.SetVehicleUnlocked(vehicleIndex);
                GameData.AddCoinsByCoinsForCars(info.bonusCoins);
                GameData.Save();
                // Refills the rows so the vehicle joins the owned row.
                PopulateCarCategories();

                Analytics.CoinsForProductEvent("Purchased", info.id);
            }

            // UpdateState hides the status line, so it is shown again afterwards with the result
            // text.
            UpdateState();
            ToggleTransactionStatusText(true);
        });
    }

    private void StartTransaction(string product)
    {
        isTransacting = true;
        EnableInteraction(false);
        // Interaction stays off until OnTransactionUpdate gets a final state for the selected
        // product.
        StoreManager.RequestProductPayment(product);
    }

    private void ToggleTransactionStatusText(bool active)
    {
        // The trial banner shows only when no status is shown, the vehicle is locked, the trial
        // note is hidden and an ad is ready.
        bool bUnlocked = GameData.GetVehicleAvailable(vehicles.data[currentVehicle].index);
        // Show trial button if we are locked
        trialButtonBanner.SetActive(!active && !bUnlocked && !trialNoteObject.activeSelf && AdMediation.IsRewardedVideoAvailable());
        transactionStatus.SetActive(active);
    }

    private void OnTransactionUpdate(string productIdentifier, StoreManager.SKPaymentTransactionState state)
    {
        if (state == StoreManager.SKPaymentTransactionState.Purchased)
        {
            // Any completed purchase changes the owned row, even one for a product that is not
            // selected.
            PopulateCarCategories(); // Recompute all indices
        }

        string selectedProduct = vehicles.data[currentVehicle].id;
        if (productIdentifier != selectedProduct) // Irrelevant
            return;

        // A purchase that has only started keeps interaction disabled and shows the purchasing
        // text.
        if (state == StoreManager.SKPaymentTransactionState.Initiated)
        {
            ToggleTransactionStatusText(true);
            transactionStatusText.text = Translation.Get("iap.purchasing");
            return;
        }

        // Every other state ends the transaction and redraws, which also shows the deferred status
        // when it applies.
        isTransacting = false;
        EnableInteraction(!inTransition && !isTransacting);
        UpdateState();

        // For a deferred purchase, UpdateState has already shown the status and hidden Buy.
        if (state == StoreManager.SKPaymentTransactionState.Deferred)
        {
            return;
        }
        else if (state == StoreManager.SKPaymentTransactionState.Purchased)
        {
            ToggleTransactionStatusText(true);
            transactionStatusText.text = Translation.Get("iap.purchasesuccessful");
            transform.Find("PurchaseNote").gameObject.SetActive(false);
        }
        else if (state == StoreManager.SKPaymentTransactionState.Failed)
        {
            ToggleTransactionStatusText(true);
            transactionStatusText.text = Translation.Get("iap.transactionfailed");
        }
        else if (state == StoreManager.SKPaymentTransactionState.Canceled)
        {
        }
    }

    private void OnTrialAdClosed()
    {
        // The game is unmuted when the ad closes, whether or not a reward was granted.
        GameManager.UnmuteGame();
    }

    private void OnTrialAdReward(string rewardName, int duration)
    {
        // A duration of zero or less grants no trial, so the screen is re-enabled and redrawn.
        if (duration <= 0)
        {
            EnableInteraction(true);
            UpdateState();
            return;
        }

        // The trial is granted for the vehicle on screen, saved, and the player is sent back to
        // the main screen.
        GameManager.DelayInterstitialAd();
        GameData.ActivateTrial(currentVehicle);
        GameData.Save();

        Analytics.FreeTrial(currentVehicle, true, true);

        ReturnToMain();
    }

    public static void RegisterDeeplinkHandlers()
    {
        // The path is read first as an index and otherwise as a vehicle name. Only results from 0
        // to data.Length - 1 are accepted; for example, "3" shows vehicle 3. An out-of-range value
        // does nothing.
        DeepLinks.RegisterDeeplinkHandler("vehicle", (path, args) =>
        {
            // Try to map path, first as an index.
            string s = path;
            int result = 0;

            // Failing that, try it as a name
            if (!int.TryParse(s, out result))
            {
                result = VehicleInfoSet.instance.GetIndex(s);
            }

            if (result >= 0 && (result < VehicleInfoSet.instance.data.Length))
            {
                showThisVehicle = result;
                GameManager.instance.LoadVehicleSelectionScene();
            }
        });
    }
}
