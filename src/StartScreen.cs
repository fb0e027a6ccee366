/*
 * Runs the title screen in two states: a splash panel, where a tap outside the cross-promotion
 * button opens the main menu, and the main menu with start, vehicle, costume, settings, theme and
 * rewarded-video banner buttons. Awake finds each child object by its hierarchy path and wires the
 * listeners. Start then fades in, waits for an interstitial ad to close, or goes to vehicle
 * selection, and onFadeInOver clears screenTransitioning so splash taps start to count. Static
 * flags outlive this instance, so if Awake runs again after EnterMain has cleared showSplash, it
 * skips the splash and replays the theme name animation after a manual theme change. Update polls
 * every frame for the tap-count easter egg, the back button, theme menu focus and pending
 * deeplinks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StartScreen : MonoBehaviour
{
	/// <summary>
	/// Only EnterMain changes this, and only to false, so once the main menu has opened, any later
	/// Awake opens it straight away.
	/// </summary>
	private static bool showSplash = true;
	/// <summary>
	/// Starts true so splash taps are ignored until onFadeInOver clears it; the start button sets
	/// it again, and LateUpdate reads it to decide whether to bring the banner back.
	/// </summary>
	private bool screenTransitioning = true;

	/// <summary>
	/// If this is set when the screen starts, Begin goes straight into the game intro instead of
	/// waiting on the menu, then clears the flag.
	/// </summary>
	public static bool quickRestart;
	/// <summary>
	/// SelectTheme sets this just before restarting; EnterMain consumes it so the theme name
	/// animation replays only once.
	/// </summary>
	private static bool manualThemeChange;

	private GameObject splashUI, mainUI;
	private Canvas canvas;
	private Button vehicleButton, startButton, costumeButton, settingsButton, compassButton;
	private Transform bannerRoot,earnShieldRoot, earnLMGRoot, earnMissileRoot;
    private Button earnShieldButton, earnLMGButton, earnMissileButton;
    /// <summary>
    /// The three placements hold the same name, and each banner passes its own constant to
    /// ShowRewardedVideo.
    /// </summary>
    private const string SHIELD_AD_PLACEMENT_NAME = "Home_Screen";
    private const string MISSILE_AD_PLACEMENT_NAME = "Home_Screen";
    private const string LMG_AD_PLACEMENT_NAME = "Home_Screen";
    private NotificationPopup notificationPopup;
	private PopupDialog xPromotionPopup;
	[System.NonSerialized]
	public Button xPromotionButton;
	public RectTransform xPromoRect;
	private GameObject yesNoDialogObj;
	private bool themeSelectDisabled;
	private Sprite randomThemeIcon;
	private SdfImage themeImage;
	private Button themeButton;
	private GameObject themeMenu;
	private Button[] themeMenuButtons;
	private bool themeMenuOpening;
	private Text themeNameDisplay;
	private Animator themeNameAnimator;
	private Button enterMainButton;

	/// <summary>
	/// Easter egg registration
	/// </summary>
	public LayerMask easterEggMask;
	private GameObject easterEggTrigger;
	/// <summary>
	/// A hit counts toward the streak only if it comes within this many unscaled seconds of the
	/// previous hit.
	/// </summary>
	private const float TAP_TIME_WINDOW = 0.25f;
	private const int TAP_COUNT_REQUIRED = 7;
	private const float EGG_RAY_DISTANCE = 50.0f;
	/// <summary>
	/// Unscaled time after which the next hit starts a new streak instead of extending the current
	/// one.
	/// </summary>
	private float nextTouchTime = 0f;
	private int bigHeadTapCount = 0;
	/// <summary>
	/// Once true, Update stops calling UpdateBigHeadEasterEgg, so onEasterEggHatched fires at most
	/// once per instance.
	/// </summary>
	private bool eggHatched = false;
	private float attractModeTimer = 0;
	public static event System.Action onEasterEggHatched;

    private NotificationArea notificationArea;
    private PackContentsScreen packContentsScreen;
    private AllPacksScreen allPacksScreen;

    /// <summary>
    /// Static, so RegisterDeeplinkHandlers runs its body once per process, however many times this
    /// screen is created.
    /// </summary>
    private static bool bDeeplinksRegistered = false;

    /// <summary>
    /// scaler stores the current animated scale of parent and starts at 1; the list holds copies of
    /// this struct, so changes must be written back.
    /// </summary>
    private struct AdButtonPair {
        public Button button;
        public GameObject parent;
        public float scaler;
        public static AdButtonPair Create(Button _button, GameObject _parent) {
            AdButtonPair p;
            p.button = _button;
            p.parent = _parent;
            p.scaler = 1.0f;
            return p;
        }
    };
    private System.Collections.Generic.List<AdButtonPair> rewardVideoButtons =
        new System.Collections.Generic.List<AdButtonPair>();
    /// <summary>
    /// Each frame, eases each banner's scale toward 1.125 when the gamepad has it selected and
    /// toward 1 otherwise, closing 45% of the remaining gap. Going from 1.0 to 1.125 gives 1.05625,
    /// then 1.0871875, and so on, approaching 1.125.
    /// </summary>
    private void UpdateButtonPairs() {
        for( int i = 0; i < rewardVideoButtons.Count; i ++ ) {
            float scaleRequired = 1.0f;
            if( Gamepad.UsingGamepad()) {
                // if it's selected, make it bigger
                if( Gamepad.GetCurrentlySelected() == rewardVideoButtons[i].button.gameObject ) {
                    scaleRequired = 1.125f;
                } else {
                    scaleRequired = 1.0f;
                }
            } else {
                scaleRequired = 1.0f;
            }
            // The List indexer returns a copy of the struct, so the field is changed on a local
            // copy and stored back; assigning to rewardVideoButtons[i].scaler directly would not
            // compile.
            AdButtonPair pair = rewardVideoButtons[i];
            pair.scaler += ( scaleRequired - pair.scaler ) * 0.45f;
            rewardVideoButtons[i] = pair;
            rewardVideoButtons[i].parent.transform.localScale = new Vector3( pair.scaler, pair.scaler, pair.scaler );
        }
    }
	/// <summary>
	/// Every child is looked up by name or path, so renaming an object in the hierarchy makes Find
	/// return null and breaks this setup. The main panel starts hidden behind the splash.
	/// </summary>
	void Awake()
	{
		canvas = transform.GetComponentInParent<Canvas>();
		mainUI = transform.Find("Main").gameObject;
		splashUI = transform.Find("Splash").gameObject;
		mainUI.SetActive(false);
        splashUI.SetActive(true);

		enterMainButton =  transform.Find("Splash/TapIcon/ControllerButton").gameObject.GetComponent<Button>();

		Transform mainTrans = mainUI.transform;
        notificationArea = mainTrans.Find( "NotificationArea" ).GetComponent<NotificationArea>();
        StoreManager.EnableAppReceiptRefresh();

		settingsButton = mainTrans.Find("SettingsButton").GetComponent<Button>();
		settingsButton.onClick.AddListener(delegate {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			HUDManager.instance.GoToScreen(HUDManager.Screen.Settings);
		});

		Transform autoRecordButtonTF = mainTrans.Find("AutoRecordButton");
		autoRecordButtonTF.gameObject.SetActive(false);

		themeNameAnimator = mainTrans.Find("ThemeName").GetComponent<Animator>();
		themeNameDisplay = themeNameAnimator.GetComponentInChildren<Text>();

		themeMenu = mainTrans.FindChild("ThemeMenu").gameObject;
		// The last button found is the random-theme button; the loop skips it and it is wired to
		// -1 after the loop.
		themeMenuButtons = themeMenu.GetComponentsInChildren<Button>();
		// Starts at 1 to count the random button, and the background width is 120 per used button;
		// for example, five visible themes give usedCount 6 and a width of 720.
		int usedCount = 1;

		for(int i = 0 ; i < themeMenuButtons.Length-1 ; i++)
		{
			// A slot is used only below both the random-theme range and the number of theme
			// entries; any other slot has its parent hidden.
			if(i < Mathf.Min(BrakesThemeInfo.GetRandomThemeRange(), ThemeInfoSet.instance.data.Length))
			{
				ThemeInfo[] data = ThemeInfoSet.instance.data;
				Image bgImage = themeMenuButtons[i].transform.parent.GetComponent<Image>();
				bgImage.color = data[i].themeIconBGColor;
				themeMenuButtons[i].gameObject.GetComponent<SdfImage>().sprite = data[i].themeIcon;
				themeMenuButtons[i].onClick.AddListener(OnThemeMenuButton(i));
				usedCount++;
			}
			else
			{
				themeMenuButtons[i].transform.parent.gameObject.SetActive(false);
			}
		} // for
		themeMenuButtons[themeMenuButtons.Length - 1].onClick.AddListener(OnThemeMenuButton(-1));

		(mainTrans.FindChild("ThemeMenu/Background") as RectTransform).sizeDelta = new Vector2(usedCount * 120, 128);

		themeButton = mainTrans.Find("ThemeButton").GetComponent<Button>();
		themeImage = themeButton.GetComponentInChildren<SdfImage>();
		randomThemeIcon = themeImage.sprite;

		// Toggles the theme menu and hides the banner while the menu is open. With a gamepad, it
		// focuses the button of the saved preference: -1 (random) maps to the last button, and an
		// index past the theme buttons falls back to 0.
		themeButton.onClick.AddListener(delegate {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			themeMenu.SetActive(!themeMenu.activeSelf);
			bannerRoot.gameObject.SetActive(!themeMenu.activeSelf);
			themeMenuOpening = themeMenu.activeSelf;
			if( Gamepad.UsingGamepad() ) {
				// otherwise pick the proper theme button
				int select = ThemeInfo.GetThemePreference();
				if( select >= themeMenuButtons.Length - 1 ) {
					select = 0;
				}
				if( select < 0 ) {
					select = themeMenuButtons.Length - 1;
				}
				themeMenuButtons[select].Select();
			}
		});

		if(Seasons.Christmas.active)
		{
			// Only slot 2's icon and background are changed; its listener still passes 2, which
			// SelectTheme remaps to 3 during the season.
			ReplaceThemeButtonIndex( 3, 2 ); // battle(3) --> christmas(2)
		}

		vehicleButton = mainTrans.Find("VehicleButton").GetComponent<Button>();
		vehicleButton.onClick.AddListener(delegate {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			EnableInteraction(false);
			GameManager.instance.LoadVehicleSelectionScene(false);
		});

		startButton = mainTrans.Find("StartButton").GetComponent<Button>();
		// Hides the egg trigger and the banner and sets screenTransitioning, so splash and banner
		// logic stay off during the 0.25 s fade-out that comes before the game starts.
		startButton.onClick.AddListener(delegate {
			easterEggTrigger.SetActive(false);
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			EnableInteraction(false);
			bannerRoot.gameObject.SetActive(false);
			screenTransitioning = true;
			Fader.instance.FadeOut(0.25f, true, delegate() {
				HUDManager.instance.GoToScreen(HUDManager.Screen.Game);
				GameManager.instance.StartGameIntro();
			});
		});

		costumeButton = mainTrans.Find("CostumeButton").GetComponent<Button>();
		costumeButton.onClick.AddListener(delegate {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			EnableInteraction(false);
			GameManager.instance.LoadCostumeSelectionScene(false);
		});

		//======GIFT TIMER=========================================
		System.TimeSpan nextGift = GameData.TimeToNextPresent();
		// If the time left is zero or negative, the label shows the ready text instead of the
		// hours and minutes.
		Text presentCountdown = splashUI.transform.Find("Present/Text").GetComponent<Text>();
		// Shows the countdown until the present is due, then the ready text.
		presentCountdown.text = nextGift > System.TimeSpan.Zero? string.Format(Translation.Get("gameoverscreen.tillnextpresent"), nextGift.Hours, nextGift.Minutes): Translation.Get("common.ready");

		// X-PROMO
		XPromo xp = XPromo.instance;
		// The YesNoDialog, a sibling of this screen, is reused as the cross-promotion confirmation
		// popup.
		xPromotionPopup = transform.parent.Find("YesNoDialog").GetComponent<PopupDialog>();
		xPromotionButton = this.splashUI.transform.Find( xp.xPromoButtonName ).GetComponent<Button>();

		// Applies any promo data already loaded, since onUpdatedInfo is only subscribed later, in
		// OnEnable.
		OnUpdatedXPromo();

		// init and set vars
		xPromoRect = xPromotionButton.GetComponent<RectTransform>();
		// Shown only with a URL, as OnUpdatedXPromo does; a later onUpdatedInfo event updates it.
		xPromotionButton.gameObject.SetActive( xp.xPromotionURL != null );

		// With a custom message and a non-English language, the URL opens at once. Otherwise the
		// dialog is filled and shown, and any result other than Negative counts as acceptance.
		xPromotionButton.onClick.AddListener(delegate {
			if( xp.xPromoCustomMessage != null && !Translation.bEnglish ) {
				Analytics.xPromoResponded( true, xp.xPromoAnalyticsStr );
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
				Application.OpenURL(xp.xPromotionURL);
			} else {
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
				if( xp.xPromoCustomMessage != null ) {
					xPromotionPopup.transform.Find( "Dialog/Text" ).GetComponent<Text>().text = xp.xPromoCustomMessage;
				} else {
					xPromotionPopup.transform.Find( "Dialog/Text" ).GetComponent<Text>().text = string.Format( Translation.Get("startscreen.xPromotion.line"), xp.xPromoGame, xp.xPromoStudio );
				}
				xPromotionPopup.transform.Find( "Dialog/Confirm/Text" ).GetComponent<Text>().text = Translation.Get("startscreen.xPromotion.yes");
				xPromotionPopup.transform.Find( "Dialog/Dismiss/Text" ).GetComponent<Text>().text = Translation.Get("startscreen.xPromotion.no");
				xPromotionPopup.Show(delegate(int result) {
					if(result != (int)PopupDialog.DialogResult.Negative) {
						Analytics.xPromoResponded( true, xp.xPromoAnalyticsStr );
						AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
						Application.OpenURL(xp.xPromotionURL);
					}
					else
					{
						Analytics.xPromoResponded( false, xp.xPromoAnalyticsStr );
					}

					EnableInteraction(true);

					// mimic manual pointerexit event. Fixes manual invocation of onClick event (after back from a
					// webpage) causes button to stall in highlighted state. Otherwise, the pointer exit is handled
					// via a physical touch event
					UnityEngine.EventSystems.PointerEventData pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
					UnityEngine.EventSystems.ExecuteEvents.Execute(xPromotionButton.gameObject, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerExitHandler);
				});
				// Runs as soon as Show returns, before the result callback, so the menu stays
				// disabled while the dialog is open until the callback enables it again.
				EnableInteraction(false);
			}
		});

		// notifications
		notificationPopup = mainTrans.Find("NotificationDialog").GetComponent<NotificationPopup>();
		notificationPopup.gameObject.SetActive(false);

		compassButton = mainTrans.Find("CompassButton").GetComponent<Button>();
		compassButton.gameObject.SetActive(false); //disable for now.

		// Cleared first so the list ends up with exactly three entries, in the order shield,
		// missile, LMG.
		this.rewardVideoButtons.Clear();
        //EXTRA LIFE/BOOST
		bannerRoot = mainTrans.Find("BannerSlot");

        earnShieldRoot = bannerRoot.Find( "Root/ShieldAdBanner" );
		earnShieldButton = earnShieldRoot.GetComponent<Button>();
		// The banner hides itself on press. If no video is available it stays hidden and
		// interaction is left on; otherwise the game is muted until OnAdClosed.
		earnShieldButton.onClick.AddListener(delegate {
			earnShieldRoot.gameObject.SetActive(false);
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            if( AdMediation.IsRewardedVideoAvailable() ) {
				EnableInteraction(false);
				GameManager.MuteGame();
                AdMediation.ShowRewardedVideo( OnShieldAdShowResult, OnAdClosed, SHIELD_AD_PLACEMENT_NAME );
            }
        });
        earnShieldRoot.gameObject.SetActive( false );
        this.rewardVideoButtons.Add( AdButtonPair.Create( earnShieldButton, earnShieldButton.gameObject ) );

        earnMissileRoot = bannerRoot.Find( "Root/MissileAdBanner" );
		earnMissileButton = earnMissileRoot.GetComponent<Button>();
		earnMissileButton.onClick.AddListener(delegate {
			earnMissileRoot.gameObject.SetActive(false);
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            if( AdMediation.IsRewardedVideoAvailable() ) {
				EnableInteraction(false);
				GameManager.MuteGame();
                AdMediation.ShowRewardedVideo( OnMissileAdResult, OnAdClosed, MISSILE_AD_PLACEMENT_NAME );
            }
        });
        earnMissileRoot.gameObject.SetActive( false );
        this.rewardVideoButtons.Add( AdButtonPair.Create( earnMissileButton, earnMissileButton.gameObject ) );

        earnLMGRoot = bannerRoot.Find( "Root/LMGAdBanner" );
		earnLMGButton = earnLMGRoot.GetComponent<Button>();
		earnLMGButton.onClick.AddListener(delegate {
			earnLMGRoot.gameObject.SetActive(false);
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            if( AdMediation.IsRewardedVideoAvailable() ) {
				EnableInteraction(false);
				GameManager.MuteGame();
                AdMediation.ShowRewardedVideo( OnLMGAdResult, OnAdClosed, LMG_AD_PLACEMENT_NAME );
            }
        });
        earnLMGRoot.gameObject.SetActive( false );
        this.rewardVideoButtons.Add( AdButtonPair.Create( earnLMGButton, earnLMGButton.gameObject ) );


        // At most one banner is shown. Ready ad rewards take priority in the order LMG, missiles,
        // shield, shown in their Reward state. If none is ready, LMG or shield is picked at random
        // (Range over ints excludes 2) and shown only when a video is available.
        VehicleAbilityManager manager = GameManager.instance.playerVehicle.abilityManager;
        if( manager.IsAdReady( Vehicle.Ability.LMG ) ) {
            earnLMGRoot.gameObject.SetActive( true );
            earnLMGRoot.Find( "Ready" ).gameObject.SetActive( false );
            earnLMGRoot.Find( "Reward" ).gameObject.SetActive( true );
        } else if( manager.IsAdReady( Vehicle.Ability.Missiles ) ) {
            earnMissileRoot.gameObject.SetActive(true);
            earnMissileRoot.Find( "Ready" ).gameObject.SetActive( false );
            earnMissileRoot.Find( "Reward" ).gameObject.SetActive( true );
        } else if( manager.IsAdReady( Vehicle.Ability.Shield ) ) {
            earnShieldRoot.gameObject.SetActive(true);
            earnShieldRoot.Find( "Ready" ).gameObject.SetActive( false );
            earnShieldRoot.Find( "Reward" ).gameObject.SetActive( true );
        } else {
            // randomly pick 1 for attract state
            GameObject toActivate = new Transform[] {
                earnLMGRoot,
                earnShieldRoot
            }[ UnityEngine.Random.Range( 0, 2 ) ].gameObject;
            if( AdMediation.IsRewardedVideoAvailable() ) {
                toActivate.SetActive( true );
            }
        }

        packContentsScreen = transform.parent.Find("PackContentsScreen").GetComponent<PackContentsScreen>();
        allPacksScreen = transform.parent.Find("AllPacksScreen").GetComponent<AllPacksScreen>();

		// Found by name across the scene; the start button and a quick restart deactivate it.
		easterEggTrigger = GameObject.Find( "EasterEggTrigger" );

		// setup the gamepad
		Gamepad.bListenForDraranorSecretCode = true;

        // The splash was already shown earlier in this run, so this goes straight to the main
        // menu.
        if( showSplash == false ) {
            EnterMain();
        }
	}

	/// <summary>
	/// Changes only the visuals of the OLD_INDEX slot; the slot still sends its own index when
	/// pressed.
	/// </summary>
	private void ReplaceThemeButtonIndex(int NEW_INDEX, int OLD_INDEX)
	{
		Image icontoReplace = themeMenuButtons[OLD_INDEX].GetComponentInChildren<Image>();
		icontoReplace.sprite = ThemeInfoSet.instance.data[NEW_INDEX].themeIcon;
		Image imageToChange = themeMenuButtons[OLD_INDEX].transform.parent.GetComponent<Image>();
		imageToChange.color = ThemeInfoSet.instance.data[NEW_INDEX].themeIconBGColor;
	}

	void OnAdClosed()
	{
		// Paired with the GameManager.MuteGame call made before each rewarded video.
		GameManager.UnmuteGame();
	}

    /// <summary>
    /// Interaction is restored first in every case. A positive reward delays the interstitial, sets
    /// the ability's ad duration to the amount, and shows the banner in a non-interactive Reward
    /// state with a refresh animation. A zero reward brings the banner back only if another video
    /// can be played.
    /// </summary>
    void OnAdResult(Vehicle.Ability ability, int rewardAmount, Transform rootAdObject) {
		// check to see if we don't need the current Interstitial Ad on Main Exit
		EnableInteraction(true);
        if ( rewardAmount > 0 ) {
			GameManager.DelayInterstitialAd();
            GameManager.instance.playerVehicle.abilityManager.SetAdDuration( ability, rewardAmount ); //AD extra time
			rootAdObject.gameObject.SetActive( true );
			rootAdObject.Find( "Ready" ).gameObject.SetActive( false );
			rootAdObject.Find( "Reward" ).gameObject.SetActive( true );
			rootAdObject.GetComponent<Button>().interactable = false;
			bannerRoot.GetComponent<Animator>().SetTrigger( "UpdateBanner" );
		} else if( AdMediation.IsRewardedVideoAvailable() ) {	// failsafe, because the video shouldn't have shown up in the first place if it wasn't available
            rootAdObject.gameObject.SetActive( true );
        }
	}

    /// <summary>
    /// Adapts the ad callback signature; rewardName is not used.
    /// </summary>
    void OnShieldAdShowResult(string rewardName, int rewardAmount) {
        OnAdResult( Vehicle.Ability.Shield, rewardAmount, earnShieldRoot );
    }

    void OnMissileAdResult(string rewardName, int rewardAmount) {
        OnAdResult( Vehicle.Ability.Missiles, rewardAmount, earnMissileRoot );
    }

    void OnLMGAdResult(string rewardName, int rewardAmount) {
        OnAdResult( Vehicle.Ability.LMG, rewardAmount, earnLMGRoot );
    }
    /// <summary>
    /// Subscriptions made here are removed in OnDisable; the focus and notification setup are
    /// redone on each enable.
    /// </summary>
    void OnEnable()
    {
		XPromo.instance.onUpdatedInfo += OnUpdatedXPromo;
		DraranorCompass.SetNotificationsAllowed(DraranorCompass.NotificationType.LOCAL | DraranorCompass.NotificationType.PUSH);
        SetFirstButtonForNavigation();
		CommonScreen.instance.distanceLabel.text = string.Empty;
		DraranorMessages.showPopup += notificationPopup.Show;
		AllPacksScreen.onPackDeeplink += GoToPack;
    }
    void OnDisable()
	{
		XPromo.instance.onUpdatedInfo -= OnUpdatedXPromo;

		// Also stops listening for the secret gamepad code while this screen is off.
		Gamepad.bListenForDraranorSecretCode = false;
		DraranorMessages.showPopup -= notificationPopup.Show;
		AllPacksScreen.onPackDeeplink -= GoToPack;
    }

    /// <summary>
    /// Chooses the first gamepad focus from whichever panel is showing; if both or neither are
    /// active, the focus is left as it is.
    /// </summary>
    void SetFirstButtonForNavigation()
    {
        if( mainUI.activeSelf && ( splashUI.activeSelf == false ) ) // --> main screen ready
        {
            Gamepad.SetFirstButtonForNavigation( this.startButton );
        }
        else if( ( mainUI.activeSelf == false ) && splashUI.activeSelf  ) // --> splash screen is activated
        {
            Gamepad.SetFirstButtonForNavigation( this.enterMainButton ); 
        }
    }

	/// <summary>
	/// Called from Awake, from a splash tap in Update, and from outside this class. It fetches the
	/// animator again if it is missing before replaying the theme name.
	/// </summary>
	public void EnterMain()
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_WooshIn);
		mainUI.SetActive(true);
        splashUI.SetActive(false);
		showSplash = false;
		if(manualThemeChange)
		{
			if(!themeNameAnimator)
			{
				themeNameAnimator = mainUI.transform.Find("ThemeName").GetComponent<Animator>();
			}
			themeNameAnimator.gameObject.SetActive(true);
			themeNameAnimator.SetTrigger("Reset");
			manualThemeChange = false;
		}
		GetComponent<Animator>().SetTrigger("OpenMain");
		SetFirstButtonForNavigation();
	}

	/// <summary>
	/// Passed to Fader.FadeIn by Begin; from then on, the promo button and splash taps work.
	/// </summary>
	void onFadeInOver()
	{
		xPromotionButton.interactable = true;
		screenTransitioning = false;
	}

	void onAnimationInOver()
	{
		EnableInteraction(true);
	}

	/// <summary>
	/// The notification area is only switched while the splash is hidden, and the theme button
	/// stays off while a theme override is in place. The whole banner slot and secret-code
	/// listening follow the same flag.
	/// </summary>
	void EnableInteraction(bool enable)
	{
		if( !splashUI.gameObject.activeSelf ) {
			notificationArea.EnableInteraction(enable);
		}
		settingsButton.interactable = enable;
		vehicleButton.interactable = enable;
		costumeButton.interactable = enable;
		themeButton.interactable = enable && !themeSelectDisabled;
		startButton.interactable = enable;
		compassButton.interactable = enable;

		bannerRoot.gameObject.SetActive(enable);
		PlayGamesWidget.EnableInteraction(enable);
		Gamepad.bListenForDraranorSecretCode = enable;
	}

    /// <summary>
    /// A quick restart goes directly to the game intro; the fade-in still runs in both cases.
    /// </summary>
    private void Begin()
    {
        if(quickRestart)
        {
            HUDManager.instance.GoToScreen(HUDManager.Screen.Game);
            GameManager.instance.StartGameIntro();
			easterEggTrigger.SetActive( false );
            quickRestart = false;
        }
        Fader.instance.FadeIn(0.15f, true, onFadeInOver);
    }

	void Start()
	{
		// Begins fully faded, so one of the three branches below must lead to a fade-in or a scene
		// change.
		Fader.instance.SetFadeLevel(1);
		if(GameData.IsTrialComplete() && !BrakesReplayManager.bReplayNext)
		{
			GameManager.instance.LoadVehicleSelectionScene(false, true);
		}
		else if(!InterstitialAd.IsClosed())
		{
			StartCoroutine( MuteUntilAdClosed() );
		}
		else
		{
            Begin();
		}
		// A non-negative override locks theme selection for this screen.
		if(ThemeInfo.themeOverride >= 0)
		{
			themeSelectDisabled = true;
			themeButton.interactable = false;
		}
		UpdateThemeInfo(ThemeInfo.GetThemePreference());
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Checks once per frame, keeping the game muted until the interstitial closes, then begins as
    /// usual.
    /// </summary>
    IEnumerator MuteUntilAdClosed() {
        GameManager.MuteGame();
        do {
			yield return null;
        } while( !InterstitialAd.IsClosed() );
        GameManager.UnmuteGame();
        Begin();
    }

	/// <summary>
	/// Returns a separate closure for each index; capturing Awake's loop variable directly would
	/// give every button the same shared value.
	/// </summary>
	UnityEngine.Events.UnityAction OnThemeMenuButton(int index)
	{
		return delegate {
			SelectTheme(index);
		};
	}


	/// <summary>
	/// The preference is saved before the comparison. Picking the current theme or the old
	/// preference only refreshes the icon. Any other pick applies the theme (except -1, random),
	/// flags the change and restarts: for example, with current theme 1, picking 4 restarts, and
	/// picking -1 with old preference 2 restarts without calling SetTheme.
	/// </summary>
	void SelectTheme(int theme)
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		themeMenu.SetActive(false);
		if(Seasons.Christmas.active && theme == 2)
		{
			theme = 3; //Christmas Theme removed; show battle theme
		}
		int oldTheme = ThemeInfo.GetThemePreference();
		ThemeInfo.SetThemePreference(theme);
		if(theme == ThemeInfo.currentIndex || theme == oldTheme)
		{
			UpdateThemeInfo(theme);
			themeButton.Select();
		}
		else
		{
			if(theme != -1)
			{
				ThemeInfo.SetTheme(theme);
			}
			manualThemeChange = true;
			EnableInteraction(false);
			GameManager.instance.Restart(true, true);
		}
	}

	void UpdateThemeInfo(int theme)
	{
		ThemeInfo info = ThemeInfo.current;
		// Any non-negative theme shows the current theme's icon and -1 shows the random icon; the
		// name always comes from the current theme.
		themeImage.sprite = theme >= 0? info.themeIcon : randomThemeIcon;
		themeNameDisplay.text = Translation.Get(info.themeUIname);
	}

	/// <summary>
	/// A touch ending or a mouse press both count as a tap, and if both happen in the same frame
	/// the mouse position is used. Only hits on easterEggMask within 50 units count; misses do not
	/// reset the streak, and a hit after the window restarts it at 1. Seven hits, each within 0.25
	/// s of the last, hatch the egg.
	/// </summary>
	void UpdateBigHeadEasterEgg()
	{
		/**
		 * TOUCH INPUT
		 */
		Vector3 inputTouchPosition = Vector3.zero;
		bool detectInput = false;
		if( Input.touchCount > 0 ) {
			if( Input.GetTouch(0).phase == TouchPhase.Ended ) {
				inputTouchPosition = (Vector3)Input.GetTouch(0).position;
				detectInput = true;
			}
		} 
		if( Input.GetMouseButtonDown(0) ) {
			inputTouchPosition =  new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0 );
			detectInput = true;
		}
		if( detectInput ) {			
			if( Physics.Raycast( Camera.main.ScreenPointToRay( inputTouchPosition ), EGG_RAY_DISTANCE, easterEggMask ) ) {
				if( Time.unscaledTime > nextTouchTime ) {
					// new style of tap
					bigHeadTapCount = 0;
				}
				bigHeadTapCount ++;
				nextTouchTime = Time.unscaledTime + TAP_TIME_WINDOW;
			}
		}
		if( bigHeadTapCount >= TAP_COUNT_REQUIRED ) {
			eggHatched = true;
			if( onEasterEggHatched != null ) {
				onEasterEggHatched();
			}
		}
	}

	void Update()
	{
		// splash logo
		if( eggHatched == false ) {
			UpdateBigHeadEasterEgg();
		}
		if( splashUI.activeSelf)
		{
			if (Input.GetMouseButtonDown(0) && !screenTransitioning)
			{
				Vector2 clickPosition = (Vector2)Input.mousePosition;
				// Flips y so that 0 is the top edge before testing against the promo button's
				// screen rectangle.
				clickPosition.y = Screen.height - clickPosition.y;
				// pressed an area outside the x promo
				if( RectTransformExtension.GetScreenRect( this.xPromoRect, canvas ).Contains(clickPosition) == false ) {
					// Taps while the promo dialog is open do not leave the splash.
					if(!xPromotionPopup.gameObject.activeSelf)
					{
						EnterMain();
					}
				}
			}
		}
        else if(mainUI.activeSelf)
		{
            UpdateButtonPairs();
		}
		// implementing back button functionality
		if( Gamepad.GetButtonDown(Gamepad.Button.BACK) && this.startButton.IsInteractable() ) {
			if( notificationPopup.gameObject.activeSelf ) {
				// don't execute onto parent, because the notificationPopup has animations
				// on deactivation
				return;
			}
			// go back to the Android home screen instead of closing
			using( AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer") ) {
				using( AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity") )
				using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.MAIN"))
				{
					intent.Call<AndroidJavaObject>("addCategory", "android.intent.category.HOME").Dispose();
					jo.Call("startActivity", intent);
				}
			}
		}


		// With a gamepad, the theme menu closes as soon as focus moves off its buttons.
		if( themeMenu.activeSelf ) {
			if( Gamepad.UsingGamepad() ) {
				Button currentSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
				bool wasLegitSwitch = false; // catches logo button being chosen
				for( int i = 0; i < this.themeMenuButtons.Length; i ++ ) {
					if( wasLegitSwitch ) {
						break;
					}
					if( currentSelected == this.themeMenuButtons[i] ) {
						wasLegitSwitch = true;
					}
				}
				if( wasLegitSwitch == false ) {
					themeMenu.SetActive( false );
				}
			}
		}

		// pre-fetching for deeplinks
		RegisterDeeplinkHandlers();
		// Registration is guarded by the static flag, but pending deeplinks are processed every
		// frame.
		DeepLinks.DoDeepPendingDeeplinks();

		if( packContentsScreen.gameObject.activeSelf ) {
			// Deactivating itself runs OnDisable, which removes this screen's event subscriptions.
			this.gameObject.SetActive( false );
		}
	}
	/// <summary>
	/// Any touch or click release closes the theme menu, except in the frame it was opened, which
	/// the themeButton click marks through themeMenuOpening. The banner comes back unless a
	/// transition is under way.
	/// </summary>
	void LateUpdate()
	{
		if(themeMenu.activeSelf && !themeMenuOpening)
		{
			for(int i = 0 ; i < Input.touchCount ; i++)
			{
				if(Input.GetTouch(i).phase == TouchPhase.Ended)
				{
					themeMenu.SetActive(false);
					bannerRoot.gameObject.SetActive(!screenTransitioning);
				}
			}

			if(Input.GetMouseButtonUp(0))
			{
				themeMenu.SetActive(false);
				bannerRoot.gameObject.SetActive(!screenTransitioning);
			}
		}
		themeMenuOpening = false;
	}

    /// <summary>
    /// The first call sets the protocol and asks each screen to register its handlers; later calls
    /// return at once.
    /// </summary>
    private void RegisterDeeplinkHandlers() {
        if (bDeeplinksRegistered) {
            return;
        }
        // register protocol
        DeepLinks.deeplinkProtocol = "failyrider";

        // invoke handler stuff
        LeaderboardsScreen.RegisterDeeplinkHandlers();
        CostumeScreen.RegisterDeeplinkHandlers();
        VehicleScreen.RegisterDeeplinkHandlers();
        Facebook.RegisterDeeplinkHandlers();

        bDeeplinksRegistered = true;
    }

	private void OnUpdatedXPromo() {
		// Hidden when there is no URL; without a new sprite, the button keeps its current image.
		this.xPromotionButton.gameObject.SetActive(XPromo.instance.xPromotionURL != null);
		if( XPromo.instance.xPromoSprite != null ) {
			this.xPromotionButton.GetComponent<Image>().sprite = XPromo.instance.xPromoSprite;
		}
		this.xPromotionButton.GetComponentInChildren<Text>().text = XPromo.instance.xPromoGame;
	}

	/// <summary>
	/// Handler for AllPacksScreen.onPackDeeplink; it passes the pack id through unchanged.
	/// </summary>
	private void GoToPack(string packID) {
		this.allPacksScreen.GoToPack( packID );
	}
}
