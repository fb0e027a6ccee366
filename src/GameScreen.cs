/*
 * Drives the in-game HUD. Awake caches the ability widgets, armor icons, item slots and buttons
 * under the Root child. VehicleAbilityManager pickup events then move ability widgets into and out
 * of three item slots. Every frame, Update reads the player's ability manager to fill the timer
 * icons and to fade and slide the armor row, and polls the gamepad for pause, stored-ability,
 * camera and screenshot input. The ability arrays are indexed by the integer value of
 * Vehicle.Ability, so their element order has to match that enum.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScreen : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance, so a second GameScreen replaces the first as the global
    /// reference.
    /// </summary>
    public static GameScreen instance;
    public Sprite[] cameraPerspectiveBrakes;
    public Sprite[] cameraPerspectiveBikes;
    /// <summary>
    /// Assigned cameraPerspectiveBikes in Start. Index 0 is shown for the cockpit view and index 1
    /// otherwise, so the array needs at least two sprites.
    /// </summary>
    Sprite[] thisProjectPerspectiveIcons;

    Image cameraImage;

    GameObject[] abilityRoots;
    Image[] abilityFillIcons;
    Image[] abilityIcons;
    OscillatingMover[] abilityIconMovers;
    Button[] abilityButtons;
    Image[] armorIcons;
    /// <summary>
    /// Per-icon visibility from 0 (hidden) to 1 (fully shown), eased in Update and used to drive
    /// both alpha and scale.
    /// </summary>
    float[] armorIconStates;
    /// <summary>
    /// The colour the first armor icon had in the editor. It is kept before Awake zeroes the alpha,
    /// so the faded colour can be rebuilt from it each frame.
    /// </summary>
    Color armorIconColor;
    RectTransform armorRect;

    /// <summary>
    /// Scale an armor icon has when fully faded out; Update lerps from this down to 1 as the icon
    /// appears.
    /// </summary>
    const float ARMOUR_ICON_SCALE_OUT = 1.5f;

    /// <summary>
    /// Half the horizontal spacing between adjacent armor icons, scaled by the row's scale. Update
    /// shifts the row by this much per missing armor point to recentre the icons still shown.
    /// </summary>
    float armorRowGap;
    /// <summary>
    /// Translation keys in the same order as the ability arrays, looked up by (int)Vehicle.Ability.
    /// </summary>
    string[] abilityTranslationKeys = new string[] {
        "game.pickup.missiles",
        "game.pickup.shield",
        "game.pickup.armor",
        "game.pickup.lmg",
        "game.pickup.hourglass",
    };

    Text pickupText;
    Animator textAnimator;

    Transform root;
    /// <summary>
    /// The three slots ItemSlot_01 to ItemSlot_03 that visible ability widgets are parented into,
    /// filled from index 0 upward.
    /// </summary>
    Transform[] itemSlot;

    Button cameraButton;
    Button screenshotButton;
    Button PauseButton;

    VehicleAbilityManager playerAbilities;
    /// <summary>
    /// Static, so once the player has used a stored pickup the hint stays off for every later
    /// GameScreen in the same run of the app.
    /// </summary>
    static bool bShouldDisplayStoredPickupHelper = true;

    GameObject StoredPickupHelper;

    void Awake()
    {
        instance = this;

        root = transform.Find("Root");

        // Each of these five arrays lists Missile, Shield, Armor, LMG, Hourglass in that order.
        // The rest of the class indexes them with (int)Vehicle.Ability, so reordering one without
        // the others or the enum mismatches widgets and abilities.
        abilityRoots = new GameObject[] {
            root.Find("Missile").gameObject,
            root.Find("Shield").gameObject,
            root.Find("Armor").gameObject,
            root.Find("LMG").gameObject,
            root.Find("Hourglass").gameObject,
        };
        abilityFillIcons = new Image[] { 
            root.Find("Missile/Image").GetComponent<Image>(),
            root.Find("Shield/Image").GetComponent<Image>(),
            root.Find("Armor/Image").GetComponent<Image>(),
            root.Find("LMG/Image").GetComponent<Image>(),
            root.Find("Hourglass/Image").GetComponent<Image>(),
        };
        abilityIcons = new Image[] {
            root.Find("Missile/Icon").GetComponent<Image>(),
            root.Find("Shield/Icon").GetComponent<Image>(),
            root.Find("Armor/Icon").GetComponent<Image>(),
            root.Find("LMG/Icon").GetComponent<Image>(),
            root.Find("Hourglass/Icon").GetComponent<Image>(),
        };
        abilityButtons = new Button[] {
            root.Find("Missile/Icon").GetComponent<Button>(),
            root.Find("Shield/Icon").GetComponent<Button>(),
            root.Find("Armor/Icon").GetComponent<Button>(),
            root.Find("LMG/Icon").GetComponent<Button>(),
            root.Find("Hourglass/Icon").GetComponent<Button>(),
        };

        abilityIconMovers = new OscillatingMover[]
        {
            root.Find("Missile").GetComponent<OscillatingMover>(),
            root.Find("Shield").GetComponent<OscillatingMover>(),
            root.Find("Armor").GetComponent<OscillatingMover>(),
            root.Find("LMG").GetComponent<OscillatingMover>(),
            root.Find("Hourglass").GetComponent<OscillatingMover>(),
        };

        for (int i = 0; i < abilityButtons.Length; ++i)
        {
            // Copy the loop variable. A C# for loop shares one i across iterations, so capturing i
            // directly would make every listener see its final value of 5, which is past the end
            // of the arrays.
            int actId = i;
            abilityButtons[actId].onClick.AddListener(() => OnStoredAbilityButtonClicked(actId));
        }

        GameObject armorDisplayRoot = root.Find("ArmorDisplay").gameObject;

        StoredPickupHelper = root.Find("PowerupHint").gameObject;
        StoredPickupHelper.SetActive(false);

        armorIcons = new Image[]
        {
            root.Find("ArmorDisplay/0").GetComponent<Image>(),
            root.Find("ArmorDisplay/1").GetComponent<Image>(),
            root.Find("ArmorDisplay/2").GetComponent<Image>(),
        };

        // Read before the loop below zeroes the alpha; otherwise the original alpha would be lost
        // and Update would compute a fully transparent colour.
        armorIconColor = armorIcons[0].color;

        armorIconStates = new float[armorIcons.Length];

        // Start every armor icon fully faded out so Update can fade in the ones the player
        // actually has.
        for (int i = 0; i < armorIcons.Length; i++)
        {
            armorIcons[i].gameObject.SetActive(false);
            armorIcons[i].transform.localScale = Vector3.one * ARMOUR_ICON_SCALE_OUT;
            armorIcons[i].color = new Color(armorIconColor.r, armorIconColor.g, armorIconColor.b, 0f);
            armorIconStates[i] = 0f;
        }

        armorRect = armorDisplayRoot.GetComponent<RectTransform>();


        // Example: icons at x = 0 and x = 40 with the row at scale 1 give 0.5 * -1 * (0 - 40) =
        // 20.
        armorRowGap = 0.5f * -armorRect.localScale.x * (armorIcons[0].GetComponent<RectTransform>().anchoredPosition.x -
                                                        armorIcons[1].GetComponent<RectTransform>().anchoredPosition.x);

        itemSlot = new Transform[3];
        for (int i = 0; i < itemSlot.Length; i++)
        {
            // Builds the names ItemSlot_01, ItemSlot_02 and ItemSlot_03.
            itemSlot[i] = root.Find("ItemSlot_0" + (i + 1));
        }

        cameraImage = root.Find("Camera/Image").GetComponent<Image>();
        cameraButton = root.Find("Camera").GetComponent<Button>();
        cameraButton.onClick.AddListener(ChangeCamera);

        textAnimator = root.Find("PickupName").GetComponent<Animator>();
        pickupText = root.Find("PickupName/Text").GetComponent<Text>();

        PauseButton = transform.Find("Pause").GetComponent<Button>();
        PauseButton.onClick.AddListener(delegate
        {
            GameManager.instance.Pause();
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
        });

        screenshotButton = transform.Find("Root/Screenshot").GetComponent<Button>();
        screenshotButton.onClick.AddListener(delegate
        {
            GameManager.instance.ScreenshotMode();
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
        });
    }

    /// <summary>
    /// Hides the widget and parents it back under Root, which frees its slot. It then re-adds each
    /// item in slots 1 and 2 so that item drops into the first empty slot. Example: with items A,
    /// B, C in slots 0 to 2, removing A moves B to slot 0 and then C to slot 1.
    /// </summary>
    void RemoveItem(Transform item)
    {
        item.gameObject.SetActive(false);
        // Must happen before the loop, so the vacated slot has no children and AddItem treats it
        // as free.
        item.SetParent(root, false);

        for (int i = 1; i < itemSlot.Length; i++)
        {
            if (itemSlot[i].childCount != 0)
            {
                AddItem(itemSlot[i].GetChild(0));
            }
        }
    }

    /// <summary>
    /// Parents the widget into the first slot with no children, resets it to the slot's origin and
    /// shows it. When all three slots are occupied it does nothing, leaving the widget where it was
    /// and its active state unchanged.
    /// </summary>
    void AddItem(Transform item)
    {
        for (int i = 0; i < itemSlot.Length; i++)
        {
            if (itemSlot[i].childCount == 0)
            {
                item.SetParent(itemSlot[i], false);
                item.localPosition = Vector3.zero;
                item.gameObject.SetActive(true);
                return;
            }
        }
    }

    void EnableRoot()
    {
        root.gameObject.SetActive(true);
    }

    void Start()
    {
        // Cached for Update, which reads armor points and ability timers from it every frame.
        playerAbilities = GameManager.instance.playerVehicle.abilityManager;

        thisProjectPerspectiveIcons = cameraPerspectiveBikes;

        // Without a saved CockpitView preference, or with any value other than 1, the non-cockpit
        // icon at index 1 is shown.
        if (!PlayerPrefs.HasKey("CockpitView"))
            cameraImage.sprite = thisProjectPerspectiveIcons[1];
        else
        {
            cameraImage.sprite = PlayerPrefs.GetInt("CockpitView") == 1 ? thisProjectPerspectiveIcons[0] : thisProjectPerspectiveIcons[1];
        }
    }
    
    /// <summary>
    /// The events are static, so subscribing here and unsubscribing in OnDisable keeps a disabled
    /// or destroyed screen from still receiving them.
    /// </summary>
    void OnEnable()
    {
        GameManager.onGameStarted += EnableRoot;
        VehicleAbilityManager.onPickupStatusChanged += PickupAbilityDisplayToggle;
        VehicleAbilityManager.onStoredPickupStatusChanged += StoredPickupAbilityDisplayToggle;
    }

    void OnDisable()
    {
        GameManager.onGameStarted -= EnableRoot;
        VehicleAbilityManager.onPickupStatusChanged -= PickupAbilityDisplayToggle;
        VehicleAbilityManager.onStoredPickupStatusChanged -= StoredPickupAbilityDisplayToggle;
    }

    /// <summary>
    /// ToggleView's result picks the icon with the same mapping as the saved preference in Start:
    /// true shows index 0. The click sound plays even when there is no CameraManager and the icon
    /// is left unchanged.
    /// </summary>
    void ChangeCamera()
    {
        if (CameraManager.instance != null)
        {
            cameraImage.sprite = CameraManager.instance.ToggleView() ? thisProjectPerspectiveIcons[0] : thisProjectPerspectiveIcons[1];
        }

        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
    }

    /// <summary>
    /// Handles an ability becoming active or ending. Armor never gets a slot widget here, since its
    /// state is shown by the armor row in Update, so for armor only the pickup name is shown.
    /// </summary>
    void PickupAbilityDisplayToggle(Vehicle.Ability type, bool isOn)
    {
        int index = (int)type;
        if (isOn)
        {
            // this is special for the armor because its the only one thats base but has three states
            if (type != Vehicle.Ability.Armor)
            {
                // Already in a slot, so return before the text. This way a repeated event neither
                // adds a second copy nor replays the name.
                if (abilityRoots[index].activeSelf)
                {
                    return;
                }
                AddItem(abilityRoots[index].transform);
            }

            DisplayPickupText(Translation.Get(abilityTranslationKeys[index]));
        }
        else
        {
            if (type != Vehicle.Ability.Armor)
                RemoveItem(abilityRoots[index].transform);
        }
    }

    /// <summary>
    /// Spends the stored ability at this index. The widget is made unclickable and switched to the
    /// active look: full-size fill and mover on. Armor is removed from the slots outright, since
    /// PickupAbilityDisplayToggle never shows or removes an armor widget.
    /// </summary>
    void OnStoredAbilityButtonClicked(int index)
    {
        abilityButtons[index].enabled = false;
        abilityIcons[index].raycastTarget = false;

        if (index == (int)Vehicle.Ability.Armor)
            StoredPickupAbilityDisplayToggle(Vehicle.Ability.Armor, false);
        GameManager.instance.playerVehicle.abilityManager.UseStoredAbility(index);
        DisplayPickupText(Translation.Get(abilityTranslationKeys[index]));
        abilityFillIcons[index].transform.localScale = new Vector3(1f, 1f, 1f);
        abilityIconMovers[index].enabled = true;

        // Using any stored pickup turns the hint off for good; see
        // bShouldDisplayStoredPickupHelper.
        bShouldDisplayStoredPickupHelper = false;
        if (StoredPickupHelper.activeSelf)
        {
            StoredPickupHelper.SetActive(false);
        }
    }

    /// <summary>
    /// Shows or hides the widget of a stored, not yet used pickup. The on branch gives it the
    /// stored look: clickable, mover stopped and fill shrunk to 0.875. The off branch restores the
    /// active look that OnStoredAbilityButtonClicked also sets.
    /// </summary>
    void StoredPickupAbilityDisplayToggle(Vehicle.Ability type, bool isOn)
    {
        int index = (int)type;
        if (isOn)
        {
            // Guards against adding the same widget twice, which would also re-show the hint.
            if (abilityRoots[index].activeSelf)
            {
                return;
            }

            AddItem(abilityRoots[index].transform);

            abilityButtons[index].enabled = true;
            abilityIcons[index].raycastTarget = true;
            abilityIconMovers[index].enabled = false;
            abilityFillIcons[index].transform.localScale = new Vector3(0.875f, 0.875f, 0.875f);

            if (bShouldDisplayStoredPickupHelper)
            {
                StoredPickupHelper.SetActive(true);
            }
        }
        else
        {
            RemoveItem(abilityRoots[index].transform);
        

            abilityButtons[index].enabled = false;
            abilityIcons[index].raycastTarget = false;
            abilityIconMovers[index].enabled = true;
            abilityFillIcons[index].transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Activates the label and fires the Reset trigger, so each call restarts its animation with
    /// the new text.
    /// </summary>
    public void DisplayPickupText(string text)
    {
        pickupText.text = text;
        textAnimator.gameObject.SetActive(true);
        textAnimator.SetTrigger("Reset");
    }

    void Update()
    {
        // Armor is skipped because its widget has no timer. The others show remaining time as
        // fillAmount, and the fill image is hidden once it reaches 0.
        for (int i = 0; i < abilityRoots.Length; ++i)
        {
            if (abilityRoots[i].activeSelf && i != (int)Vehicle.Ability.Armor)
            {
                abilityFillIcons[i].fillAmount = playerAbilities.GetNormalizedTimeRemaining((Vehicle.Ability)i);
                abilityFillIcons[i].enabled = abilityFillIcons[i].fillAmount > 0f;

            }
        }

        Vector2 armorRowPosition = armorRect.anchoredPosition;
        // The target offset is armorRowGap times the number of missing icons, and zero points are
        // treated as one. Example: gap 20 with 1 point gives 20 * (3 - 1) = 40; with 3 points it
        // gives 0.
        float targetRowPos = armorRowGap * (armorIcons.Length - Mathf.Max(1, playerAbilities.GetCurrentArmorPoints()));
        // Slides at 256 units per second on unscaled time, so it still moves while Time.timeScale
        // is 0 or reduced.
        armorRowPosition.x = Mathf.MoveTowards(armorRowPosition.x, targetRowPos, Time.unscaledDeltaTime * 256);
        armorRect.anchoredPosition = armorRowPosition;

        for (int i = 0; i < armorIcons.Length; i++)
        {
            bool enabled = i < playerAbilities.GetCurrentArmorPoints();

            // Eases each icon's state toward 1 or 0 at 1 / 0.2 = 5 per second, so a full fade
            // takes 0.2 seconds of real time. Example: losing the third point fades icon 2 out
            // while it grows from scale 1 to 1.5.
            armorIconStates[i] = Mathf.MoveTowards(armorIconStates[i], enabled ? 1f : 0f, Time.unscaledDeltaTime / 0.200f);

            armorIcons[i].color = new Color(armorIconColor.r, armorIconColor.g, armorIconColor.b, armorIconColor.a * armorIconStates[i]);
            armorIcons[i].transform.localScale = Vector3.one * Mathf.Lerp(ARMOUR_ICON_SCALE_OUT, 1f, armorIconStates[i]);
            // Stays active while fading out and is deactivated only once the state reaches 0.
            armorIcons[i].gameObject.SetActive(enabled || armorIconStates[i] > 0f);
        }

        if (Gamepad.GetButtonDown(Gamepad.Button.BACK) || Gamepad.GetButtonDown(Gamepad.Button.MENU))
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
            GameManager.instance.Pause();
        }

        // ACTION only works once the game has started and more than 5 units of distance are
        // covered. It hides the hint for good, and when UseStoredAbilities returns false it pauses
        // instead.
        if (GameManager.gameStarted && GameData.travelledDistance > 5f && Gamepad.GetButtonDown(Gamepad.Button.ACTION))
        {
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);

            bShouldDisplayStoredPickupHelper = false;
            StoredPickupHelper.SetActive(false);

            if (!GameManager.instance.playerVehicle.abilityManager.UseStoredAbilities())
            {
                GameManager.instance.Pause();
            }
        }

        if (Gamepad.GetButtonDown(Gamepad.Button.CAMERA))
        {
            ChangeCamera();
        }

        if (Gamepad.GetButtonDown(Gamepad.Button.SCREENSHOT) &&
            CameraManager.instance != null)
        {
            GameManager.instance.ScreenshotMode();
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
        }

        // Re-evaluated every frame, so the on-screen pause, camera and screenshot buttons hide as
        // soon as a gamepad is in use and return when it is not.
        if (Gamepad.UsingGamepad())
        {
            screenshotButton.gameObject.SetActive(false);
            cameraButton.gameObject.SetActive(false);
            PauseButton.gameObject.SetActive(false);
        }
        else
        {
            screenshotButton.gameObject.SetActive(true);
            cameraButton.gameObject.SetActive(true);
            PauseButton.gameObject.SetActive(true);
        }
    }
}
