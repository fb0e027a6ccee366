/*
 * Lets the player browse, preview, equip and buy rider costumes, grouped into a male list, a
 * female list and a list of owned costumes sorted by name. Awake wires the buttons and caches
 * scene objects. Start builds the three index lists, restores each list's saved position and asks
 * the store for prices. Every navigation or purchase event then funnels into UpdateState, which
 * refreshes labels and buttons and moves meshes and an animator onto the matching doll. Store
 * transactions and fade transitions both block input through EnableInteraction until their
 * callbacks arrive.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;

public class CostumeScreen : MonoBehaviour
{
	CostumeInfoSet costumes;

	Transform xForm;
	Text label;
	Text order;

	Button nextButton;
	Button prevButton;
	Button useButton;
	Button buyButton;
	Button exitButton;

	CopyTransform selectionHighlight;

	// The costume we're viewing right now
	int selection;

	// Displayed costume, only updates when we move to a costume
	// that can be displayed
	int currentCostume = -1;

	// Costume category, led by rider buttons above body list
	int category = -1;
	/// <summary>
	/// Index 0 is the male list, 1 the female list and 2 the owned list; the three category buttons
	/// follow the same order.
	/// </summary>
	const int CATEGORY_COUNT = 3;
	Button [] categoryButtons;
	/// <summary>
	/// Starts true so input stays blocked until the fade-in callback in Start clears it;
	/// ReturnToMain sets it again before leaving.
	/// </summary>
	bool inTransition = true;

	/// <summary>
	/// Remembered position within each category's list, so switching categories returns to where
	/// the player left off; -1 when the saved costume is not in that list.
	/// </summary>
	int[] categorySelection = new int[CATEGORY_COUNT];

	// One list for each category
	int[][] categorySet = new int[CATEGORY_COUNT][];

	Animator [] driverModels;
	/// <summary>
	/// One array per doll, holding its mesh filters minus those whose parent is named Head;
	/// UpdateState overwrites these by position.
	/// </summary>
	MeshFilter [][] driverMeshes;

	/// <summary>
	/// Costume index handed over by the deeplink handler; Start reads it once and resets it to -1.
	/// </summary>
	static public int showThisCostume = -1;

	/// <summary>
	/// The path may be a numeric index or a costume id; a path that doesn't parse goes through
	/// GetIndex, and any result outside 0 to data.Length-1 is dropped without loading the scene.
	/// With five costumes, a path of 3 stores 3 and opens the selection scene, while -2 parses but
	/// is rejected.
	/// </summary>
	public static void RegisterDeeplinkHandlers()
	{
		DeepLinks.RegisterDeeplinkHandler ("costume", delegate(string path, Dictionary<string,object> args) {
			// Be forgiving about using ID instead of INDEX
			int index = 0;
			if (!int.TryParse (path, out index))
				index = CostumeInfoSet.instance.GetIndex (path);
			if ((index >= 0) && (index < CostumeInfoSet.instance.data.Length)) {
				CostumeScreen.showThisCostume = index;
				GameManager.instance.LoadCostumeSelectionScene (false);
			}
		});
	}

	void Awake()
	{
		xForm = transform;

		// Position in this array is the driver index: UpdateState keeps only
		// driverModels[info.driver] active.
		driverModels = new Animator[]
			{ GameObject.Find ("DollMale").GetComponent<Animator>(),
			GameObject.Find ("DollFemale").GetComponent<Animator>()};
	
		driverMeshes = new MeshFilter[][]{
		driverModels[0].GetComponentsInChildren<MeshFilter>(),
		driverModels[1].GetComponentsInChildren<MeshFilter>(),
		};

		// Filters under a child named Head are dropped, so the by-position mesh copy in
		// UpdateState never writes to them.
		for (int i = 0; i < driverMeshes.Length; i++) {
			driverMeshes [i] = Array.FindAll (driverMeshes [i], delegate(MeshFilter mesh) {
				return mesh.transform.parent.name != "Head"; });
		}


		label = xForm.Find ("CostumeName").GetComponent<Text>();
		order = xForm.Find ("CostumeName/Order").GetComponent<Text>();
		labelBackground = xForm.Find ("Gradient").GetComponent<Image>();

		exitButton = xForm.Find ("Back").GetComponent<Button>();
		exitButton.onClick.AddListener (OnBackClicked);

		useButton = xForm.Find ("Use").GetComponent<Button>();
		useButton.onClick.AddListener (OnUseClicked);

		categoryButtons = new Button[]{
			xForm.Find("ToMale").GetComponent<Button>(),
			xForm.Find("ToFemale").GetComponent<Button>(),
			xForm.Find("ToOwned").GetComponent<Button>()
		};
		// Each category button plays the select sound and switches to its own fixed index.
		categoryButtons[0].onClick.AddListener (() => { AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select); SetCategory(0); });
		categoryButtons[1].onClick.AddListener (() => { AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select); SetCategory(1); });
		categoryButtons[2].onClick.AddListener (() => { AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select); SetCategory(2); });
	
		selectionHighlight = xForm.Find("SelectionHighlight").GetComponent<CopyTransform>();

		nextButton = xForm.Find ("BodyNext").GetComponent<Button>();
		nextButton.onClick.AddListener (() => { AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select); SelectionCycle(1);
		});
		prevButton = xForm.Find ("BodyPrevious").GetComponent<Button>();
		prevButton.onClick.AddListener (() => { AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select); SelectionCycle(-1);
		});

		buyButton = xForm.Find ("Buy").GetComponent<Button>();
		buyButton.onClick.AddListener (OnBuyClicked);
		// The buy button's first child holds the price label.
		priceText = buyButton.transform.GetChild(0).GetComponent<Text>();

		Transform ts = xForm.Find ("TransactionStatus");
		transactionStatus = ts.gameObject;
		transactionStatusText = ts.GetChild(0).GetComponent<Text> ();

		costumes = CostumeInfoSet.instance;

		// Each category button carries a container whose BGColor tints the name background when
		// that category is chosen.
		selectionCategoryContainers = new SelectionCategoryContainer[CATEGORY_COUNT];
		selectionCategoryContainers [0] = categoryButtons [0].GetComponent<SelectionCategoryContainer> ();
		selectionCategoryContainers [1] = categoryButtons [1].GetComponent<SelectionCategoryContainer> ();
		selectionCategoryContainers [2] = categoryButtons [2].GetComponent<SelectionCategoryContainer> ();

		bPostPurchase = false;

		costumeEffectsWindow = GetComponentInChildren<CostumeSpecialEffectsWindow>();
		specialWindow = xForm.Find("SpecialWindow").gameObject;
		coinTab = specialWindow.transform.Find("CoinTab").gameObject;
		coinAmountText = coinTab.transform.Find("Coins").GetComponent<Text>();

		currentCoinsText = xForm.Find("Coins/Text").gameObject.GetComponent<Text>();
		currentCoins = xForm.Find("Coins").gameObject;
		currentCoins.SetActive( false );

		purchaseDialog = xForm.Find ("PurchaseDialog").GetComponent<PurchaseDialog> ();

		availabilityNote = xForm.Find("AvailabilityNote").gameObject;
		availabilityNote.SetActive(false);

		// The preview always uses skybox 0 and the first theme's ambient light.
		SkyboxRenderer.ApplySkybox(0);
		ThemeInfoSet.instance.data[0].ApplyAmbientLightSettings();

		// Both pack screens are found under this screen's parent, not among its children.
		packContentsScreen = xForm.parent.Find("PackContentsScreen").GetComponent<PackContentsScreen>();
		allPacksScreen = xForm.parent.Find("AllPacksScreen").GetComponent<AllPacksScreen>();

		packTab = xForm.Find("PackWindow").gameObject;
		goToPack = packTab.transform.Find("Button").GetComponent<Button>();
		goToPack.onClick.AddListener(GoToPack);
	}

	SelectionCategoryContainer[] selectionCategoryContainers;

	/// <summary>
	/// Opens the pack holding the shown costume, using the ID that UpdateState stored, then hides
	/// this screen, which also runs OnDisable and drops the store subscription.
	/// </summary>
	void GoToPack()
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		allPacksScreen.GoToPack(currentCostumeBundleID);

		gameObject.SetActive(false);
	}

	Text currentCoinsText;
	GameObject currentCoins;
	PurchaseDialog purchaseDialog;

	GameObject availabilityNote;
	bool bShouldShowAvailabilityNote = false;

	GameObject packTab;
	Button goToPack;
	PackContentsScreen packContentsScreen;
	AllPacksScreen allPacksScreen;
	string currentCostumeBundleID;

	GameObject specialWindow;
	CostumeSpecialEffectsWindow costumeEffectsWindow;
	GameObject coinTab;
	Text coinAmountText;

	/// <summary>
	/// Called at the end of every costume change in UpdateState.
	/// </summary>
	public void UpdateCoinDisplay()
	{
		string coinCount = GameData.GetTotalCoinCount().ToString ();
		currentCoinsText.text = coinCount;
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps store events from reaching the screen
	/// while it is hidden, for example after GoToPack.
	/// </summary>
	void OnEnable()
	{
		StoreManager.TransactionUpdateEvent += OnTransactionUpdate;

		SetFirstButton();
	}
	void OnDisable()
	{
		StoreManager.TransactionUpdateEvent -= OnTransactionUpdate;
	}
	// Use this for initialization
	void Start ()
	{
		// Input stays off until the 0.15 second fade-in finishes and its callback clears
		// inTransition.
		inTransition = true;
		EnableInteraction(false);
		Fader.instance.FadeIn(0.15f, true, delegate {
			inTransition = false;
			EnableInteraction(!inTransition); });

		QualitySettings.shadowDistance = 10.0f;

		// Generate costume lists
		categorySet[0] = costumes.driverSet[0];
		categorySet[1] = costumes.driverSet[1];
		// Built from current ownership, so it has to be rebuilt after a purchase, as Refresh and
		// OnTransactionUpdate do.
		categorySet[2] = FindOwnedCostumes ();

		// Find the current selection for each category
		int[] savedCostumes = new int[] { 
			GameData.GetCostume (0), 
			GameData.GetCostume (1), 
			GameData.GetCostume (GameData.GetDriver ()) };

		// FindIndex yields -1 when a saved costume is absent from a list; UpdateState then redraws
		// nothing for that category until the player cycles.
		for (int i = 0; i < CATEGORY_COUNT; i++) {
			categorySelection [i] = Array.FindIndex (categorySet [i], delegate(int costume) {
				return costume == savedCostumes [i]; });
		}

		// A deeplinked costume picks the male list if it is there and the female list otherwise;
		// selection is set after SetCategory, which would load the remembered position, and
		// UpdateState below redraws with the requested costume.
		if (showThisCostume > -1)
		{
			int targetCategory = categorySet[0].Contains(showThisCostume) ? 0 : 1;
			SetCategory (targetCategory);
			selection = Array.FindIndex(categorySet[targetCategory], delegate(int costume) { return costume == showThisCostume; });
			showThisCostume = -1;
		} else
		{
			SetCategory (GameData.GetDriver ());
		}
		UpdateState ();

		int costumeCount = costumes.data.Length;
		// Prices are indexed like costumes.data and stay null until the store replies; UpdateState
		// treats null as no price.
		prices = new string[costumeCount];

		bShouldShowAvailabilityNote = false;

		string[] ids = new string[costumeCount];
		for (int i = 0; i < costumeCount; i++) {
			ids [i] = costumes.data [i].id;
		}
		// The reply may come after the screen is destroyed, and Unity's overloaded null check on
		// this skips it then. Only after a reply may the availability note appear for costumes
		// without a store price.
		StoreManager.GetStoreProducts (
			ids, 
			(products) => {
				if (this != null) {
					for (int i = 0; i < costumeCount; i++) {
						string id = costumes.data [i].id;
						if (products.ContainsKey (id)) {
							prices [i] = products [id].price;
						}
					}
					bShouldShowAvailabilityNote = true;
					UpdateState ();
				}
			});

		// If the player has EVER had an In-App Purchase, remove the note about IAPs.
		if (GameData.HasInAppPurchasedAnything ())
			transform.Find ("PurchaseNote").gameObject.SetActive (false);
	}

	/// <summary>
	/// Keeps the costumes the player owns, orders them by label with string.CompareTo and returns
	/// their indices; with nothing owned the result is empty.
	/// </summary>
	int[] FindOwnedCostumes()
	{
		CostumeItemInfo[] info = Array.FindAll (
			costumes.data, 
			delegate(CostumeItemInfo x) { return GameData.GetCostumeAvailable(x.index); });

		Array.Sort (info, delegate(CostumeItemInfo x, CostumeItemInfo y) { return x.label.CompareTo(y.label); });

		return Array.ConvertAll (
			info,
			delegate(CostumeItemInfo costume) { return costume.index; });
	}

	/// <summary>
	/// Steps through the current category and wraps at both ends: with 5 entries, 4+1 becomes 0 and
	/// 0-1 becomes 4. A selection of -1 also lands in range, at 0 going forward or at the last
	/// entry going back.
	/// </summary>
	void SelectionCycle(int direction)
	{
		int setSize = categorySet [category].Length;
		selection += direction;
		if (selection >= setSize)
			selection = 0;
		if (selection <= -1)
			selection = setSize - 1;

		UpdateState ();
	}

	/// <summary>
	/// Saves the outgoing category's position before loading the new one's, unless no category is
	/// set yet (-1) or force is true.
	/// </summary>
	void SetCategory(int index, bool force = false)
	{
		if (!force && category >= 0)
			categorySelection[category] = selection;
		category = index;
		selection = categorySelection [category];

		labelBackground.color = selectionCategoryContainers [category].BGColor;

		selectionHighlight.target = categoryButtons [category].transform;
		UpdateState ();
	}

	void OnBackClicked()
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
		ReturnToMain ();
	}

	/// <summary>
	/// Equips the selected costume for its own driver and makes that driver current, so choosing
	/// from the owned list can also switch rider; the change is saved before leaving.
	/// </summary>
	void OnUseClicked()
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		CostumeItemInfo info = costumes.data[categorySet[category][selection]];
		GameData.SetCostume (info.driver, info.index);
		GameData.SetDriver (info.driver);
		GameData.Save ();

		ReturnToMain ();
	}

	/// <summary>
	/// Blocks input, then after the fade-out reloads the skybox and opens the main scene.
	/// </summary>
	void ReturnToMain()
	{
		inTransition = true;
		EnableInteraction(false);
		Fader.instance.FadeOut(0.15f, true, delegate { 
			SkyboxRenderer.LoadFromResources(-1, true);
			UnityEngine.SceneManagement.SceneManager.LoadScene(GameManager.mainScene);
		});
	}

	/// <summary>
	/// The gamepad back button acts like Back only while no fade, no store transaction and no pack
	/// contents screen is in progress.
	/// </summary>
	void Update()
	{
		if( !inTransition && !isTransacting 
		   && !packContentsScreen.gameObject.activeSelf
		   && Gamepad.GetButtonDown(Gamepad.Button.BACK) )
		{
			OnBackClicked();
		}
	}

	/// <summary>
	/// Toggles every button of the screen together; enabling also restores gamepad focus through
	/// SetFirstButton.
	/// </summary>
	void EnableInteraction(bool enable)
	{
		buyButton.interactable = enable;
		useButton.interactable = enable;
		exitButton.interactable = enable;
		nextButton.interactable = enable;
		prevButton.interactable = enable;

		foreach (var categoryButton in categoryButtons)
			categoryButton.interactable = enable;

		if( enable )
			SetFirstButton ();
	}

	/// <summary>
	/// After a purchase, focus goes to Use if the shown costume is owned and to Buy if not;
	/// otherwise it goes to the exit button.
	/// </summary>
	void SetFirstButton()
	{
		Gamepad.SetFirstButtonForNavigation(
			bPostPurchase ?
				GameData.GetCostumeAvailable(currentCostume) ?
				useButton : buyButton :
				exitButton);
	}

	/// <summary>
	/// Jumps to a costume in its driver's list; force matters when that list is already active,
	/// since saving the current selection would overwrite the position just stored. A costume
	/// absent from that list leaves position -1 and nothing is redrawn.
	/// </summary>
	public void GoToCostume(int costumeIndex)
	{
		CostumeItemInfo info = CostumeInfoSet.instance.data[costumeIndex];
		int driver = info.driver;

		categorySelection [driver] = Array.FindIndex (categorySet [driver], delegate(int idx) {
			return idx == costumeIndex;
		});

		SetCategory (driver, true);
	}

	/// <summary>
	/// Only the owned list is rebuilt; the selection index is kept, so it may now point at a
	/// different owned costume.
	/// </summary>
	public void Refresh()
	{
		// If Coin Pack or Coins for a Costume was just purchased, refresh
		categorySet[2] = FindOwnedCostumes();

		UpdateState();
	}

	string[] prices;
	Text priceText;

	GameObject transactionStatus;
	Text transactionStatusText;

	bool isTransacting;
	Image labelBackground;

	bool bPostPurchase;
	/// <summary>
	/// Refreshes labels and purchase buttons on every call but rebuilds the doll only when the
	/// selected costume differs from currentCostume; a selection of -1 leaves everything as it was.
	/// </summary>
	void UpdateState()
	{
		if (selection < 0)
			return;
		int costume = categorySet[category][selection];

		CostumeItemInfo info = costumes.data[costume];
		int driver = info.driver;
	
		currentCostumeBundleID = allPacksScreen.GetPackID ( info.id );
		// A non-empty pack ID shows the pack tab with that pack's name.
		if (!string.IsNullOrEmpty (currentCostumeBundleID)) {
			packTab.transform.Find("Text").GetComponent<Text>().text = 
				string.Format(Translation.Get("pack.partof"), allPacksScreen.GetPackName(currentCostumeBundleID));
			packTab.SetActive(true);
		} else packTab.SetActive(false);

		costumeEffectsWindow.UpdateState(info.specialAbility, info.objectTrail);

		// The coin tab appears only for costumes with bonus coins above zero.
		if (info.bonusCoins > 0) {
			coinTab.SetActive(true);
			coinAmountText.text = string.Format(Translation.Get("costumes.coins"), info.bonusCoins);
		}  else coinTab.SetActive(false);

		label.text = info.label;
		// Position is shown 1-based, so the third of eight entries reads 3/8.
		order.text = string.Format ("{0}/{1}", selection + 1, categorySet[category].Length);

		bool available = GameData.GetCostumeAvailable(info.index);

		// Buy needs the costume to be unowned and priced; an unowned costume without a price shows
		// the note instead, once the store has answered.
		bool haveStorePrice = prices != null && prices[info.index] != null;
		buyButton.gameObject.SetActive( !available && haveStorePrice );

		availabilityNote.SetActive( (!available) && (!haveStorePrice) && bShouldShowAvailabilityNote );

		useButton .gameObject.SetActive( available );
		priceText.text = haveStorePrice ? prices [info.index] : string.Empty;

		ToggleTransactionStatusText (false);

		// If the payment was deferred above, don't show the buy button
		var idCostume = info.id;
		if (!available && StoreManager.IsTransactionDeferred (idCostume)) {
			transactionStatusText.text = Translation.Get ("iap.transactiondeferred");
			ToggleTransactionStatusText (true);
			buyButton.gameObject.SetActive (false);
		}

		// Stop here if we're looking at the current costume
		if (costume == currentCostume)
			return;

		// Only the doll of the costume's driver stays active.
		for (int i = 0; i < driverModels.Length; i++) {
			driverModels [i].gameObject.SetActive (driver == i);
		}

		VehicleInfo driverVehicle = VehicleInfoSet.instance.data[GameData.GetVehicle()];

		// Costume 0 on a vehicle with a locked driver shows that vehicle's driver prefab instead
		// of the costume's own.
		GameObject costumePrefab = Instantiate(costume == 0 && driverVehicle.HasLockedDriver() ? driverVehicle.LoadLockedDriverPrefab() : info.LoadPrefab() );
		MeshFilter[] prefabMesh = costumePrefab.GetComponentsInChildren<MeshFilter> ();

		// Meshes are copied by position, so the prefab's mesh filters must come in the same order
		// as the doll's non-Head filters and be no more in number.
		for (int i = 0; i < prefabMesh.Length; i++) {
			driverMeshes [driver] [i].sharedMesh = prefabMesh [i].sharedMesh;
		}
		// The instance is needed only to read its meshes, which the model shares without copies.
		Destroy (costumePrefab);

		// The controller is reloaded only when its name differs from the costume's animName, so
		// costumes sharing one keep the running animator.
		if (driverModels[driver].runtimeAnimatorController.name != info.animName) {
			driverModels[driver].runtimeAnimatorController = 
				Resources.Load<RuntimeAnimatorController>( info.GetAnimationPath() );
		}

		driverModels [driver].SetTrigger ("OnNewCostume");

		// Recording the costume here is what lets later calls skip the rebuild.
		currentCostume = costume;
		UpdateCoinDisplay ();
	}

	/// <summary>
	/// Owned costumes are ignored; otherwise a store payment starts for the costume's id.
	/// </summary>
	void OnBuyClicked() 
	{
		int costume = categorySet[category][selection];
		if (GameData.GetCostumeAvailable(costume))
			return;

		CostumeItemInfo info = costumes.data [costume];

		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		StartTransaction (info.id);
		return;
	}

	/// <summary>
	/// Input stays blocked until OnTransactionUpdate reports a state other than Purchasing for the
	/// shown product.
	/// </summary>
	void StartTransaction(string product)
	{
		isTransacting = true;
		EnableInteraction (false);
		StoreManager.RequestProductPayment(product);
	}

	/// <summary>
	/// Shows a purchasing status for three seconds, then checks the coin total: if the cost exceeds
	/// it nothing is spent, otherwise the coins are spent, the costume is unlocked and saved, and
	/// the analytics event is sent. Either way the result stays on screen.
	/// </summary>
	void CoinsForProductTransaction(int costumeIndex)
	{
		isTransacting = true;
		EnableInteraction (false);
		ToggleTransactionStatusText (true);
		transactionStatusText.text = Translation.Get ("iap.purchasing");
		Global.After(new WaitForSeconds(3.0f), delegate {
			isTransacting = false;
			EnableInteraction(!inTransition); 
			CostumeItemInfo info = costumes.data [costumeIndex];

			if (info.GetCoinsCost () > GameData.GetTotalCoinCount ()) {
				transactionStatusText.text = "Not enough coins";
			} else {
				transactionStatusText.text = Translation.Get ("iap.purchasesuccessful");
				GameData.SpendCoinsOnProduct (info.GetCoinsCost());
				GameData.SetCostumeUnlocked (costumeIndex);
				GameData.Save ();
				Analytics.CoinsForProductEvent ("Purchased", info.id);
			}
			UpdateState ();
			ToggleTransactionStatusText (true);
		});
	}

	void ToggleTransactionStatusText(bool active)
	{
		transactionStatus.SetActive (active);
	}

	/// <summary>
	/// Any completed purchase rebuilds the owned list, even for another product, before events for
	/// other products are ignored.
	/// </summary>
	void OnTransactionUpdate(string productIdentifier, StoreManager.SKPaymentTransactionState state) {

		if (state == StoreManager.SKPaymentTransactionState.Purchased) {
			// If Coin Pack or Coins for a Costume was just purchased, refresh
			categorySet[2] = FindOwnedCostumes();
		}

		string idCostume = costumes.data[categorySet[category][selection]].id;

		if (productIdentifier != idCostume) {
			return;
		}

		// Purchasing only shows the status; every other state ends the transaction and redraws. A
		// deferred state needs nothing more, since UpdateState already shows the deferred text and
		// hides Buy.
		if (state == StoreManager.SKPaymentTransactionState.Purchasing) {
			ToggleTransactionStatusText (true);
			transactionStatusText.text = Translation.Get ("iap.purchasing");
		} else {
			isTransacting = false;
			EnableInteraction(!inTransition && !isTransacting); 
			UpdateState ();

			if ( state == StoreManager.SKPaymentTransactionState.Deferred ) {
				// Do nothing
			} else if (state == StoreManager.SKPaymentTransactionState.Purchased) {
				ToggleTransactionStatusText (true);
				transactionStatusText.text = Translation.Get ("iap.purchasesuccessful");
				// A completed purchase hides the note about in-app purchases, as Start does for
				// players who have purchased before.
				transform.Find ("PurchaseNote").gameObject.SetActive (false);
			} else if (state == StoreManager.SKPaymentTransactionState.Failed) {
				ToggleTransactionStatusText (true);
				transactionStatusText.text = Translation.Get ("iap.transactionfailed");
			} else if (state == StoreManager.SKPaymentTransactionState.Canceled) {
				// Do nothing
			}
		}
	}
}
