/*
 * Runs the game-over screen: it shows the last and best distance, applies and saves the round's
 * stats, reports the score, and fills up to three banner slots that it reveals one at a time.
 * Awake finds every child object and wires the button handlers. OnEnable calls Setup once per
 * instance, places the prize and coin banners and then rotating ones, and then shows a queued
 * revive ad, offers a revive prompt, or starts the reveal sequence. Update steps that timed reveal
 * and FixedUpdate eases the gamepad highlight scale. Each banner sits either directly under this
 * screen (free) or under a slot's Root (placed).
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class GameOverScreen : MonoBehaviour {
	Button compassButton = null;
	Button settingsButton = null;
	Button leaderboardButton = null;
	Text presentNextRewardText = null;
	Button restartButton = null;
	Button homeButton = null;
	Button raceGhostButton = null;
	Button vehicleButton = null;
	Button costumeButton = null;
	Button replayButton = null;
	Text distanceLabel = null;
	Text bestDistanceLabel = null;
	GameObject bestDistanceReward = null;
	bool earnedDistanceReward = false;

	const int NUM_BANNER_SLOTS = 3;
	/// <summary>
	/// A slot's GameObject is what gets shown or hidden; its matching ContentRoot is where a placed
	/// banner is parented, and a ContentRoot with no children means the slot is free.
	/// </summary>
	GameObject[] bannerSlot = new GameObject[NUM_BANNER_SLOTS];
	Transform[] bannerSlot_ContentRoot = new Transform[NUM_BANNER_SLOTS];
	const float bannerSequenceDelay = 0.15f;
	List<AdButtonPair> rewardVideoButtons = new List<AdButtonPair>();

	Transform earnBanner = null;
	Transform prizeBanner = null;
	Transform replayBanner = null;
	Transform ghostBanner = null;
	Transform playFailyTumblerBanner = null;
	Transform playFailyBrakesBanner = null;
	Transform playFailyRiderBanner = null;

	Transform[] allBanners = null;//includes banners that are initally deactivated
	Transform[] rotatingBanners = null;//banners that are deactivated as part of the rotation
	/// <summary>
	/// Static, so the rotation resumes where the previous game over left off rather than restarting
	/// at the first banner each time; it indexes rotatingBannersIters, not rotatingBanners
	/// directly.
	/// </summary>
	static int lastBanner = 0;

	/// <summary>
	/// Static permutation of indices into rotatingBanners that sets the order in which rotating
	/// banners are tried; it is rebuilt only when its length no longer matches.
	/// </summary>
	static int[] rotatingBannersIters = null;

	GameObject earnReadyRoot = null;
	GameObject earnClaimRoot = null;
	GameObject prizeReadyRoot = null;
	GameObject prizeNextRoot = null;
	Text earnReadyAmount = null;
	Text earnRewardAmount = null;
	Text prizeNextMessage = null;

	Button ghostBannerButton = null;
	Button earnClaimButton = null;
	Button prizeClaimButton = null;
	Button replayBannerButton = null;
	Button playFailyTumblerBannerButton = null;
	Button playFailyBrakesBannerButton = null;
	Button playFailyRiderBannerButton = null;

	Transform sharePopupRoot = null;
	Button sharePopupWatchReplayButton = null;
	Button sharePopupLeaderboardsButton = null;
	Button sharePopupShareReplayButton = null;
	Button sharePopupReplayKitButton = null;

	Button[] bottomRowOfButtons = null;
	Button[] topRowOfButtons = null;

	bool scoreReported = false;
	bool hasBeenEnabled = false;
	bool bestDistanceAwarded = false;

	/// <summary>
	/// Pairs a banner button with the child object that grows while the gamepad has that button
	/// selected; scaler is the current, eased scale.
	/// </summary>
	struct AdButtonPair {
		public Button button;
		public GameObject parent;
		public float scaler;

		public static AdButtonPair Create(Button _button, GameObject _parent) {
			AdButtonPair pair;
			pair.button = _button;
			pair.parent = _parent;
			pair.scaler = 1.0f;
			return pair;
		}
	}

	/// <summary>
	/// Runs from FixedUpdate, so the easing speed follows the fixed timestep rather than the frame
	/// rate.
	/// </summary>
	private void UpdateButtonPairs() {
		for (int i=0; i<rewardVideoButtons.Count; ++i) {
			float targetScale = 1.0f;

			if (Gamepad.UsingGamepad()) {
				if (Gamepad.GetCurrentlySelected() == rewardVideoButtons[i].button.gameObject) {
					targetScale = 1.125f;
				} else {
					targetScale = 1.0f;
				}
			} else {
				targetScale = 1.0f;
			}

			// AdButtonPair is a struct and the list indexer returns a copy, so the changed copy
			// must be stored back into the list or the new scale would be lost.
			AdButtonPair newPair = rewardVideoButtons[i];
			// Moves 45% of the remaining gap each step: from 1.0 toward 1.125 the scale becomes
			// 1.05625, then about 1.0872, settling on the target after a few steps.
			newPair.scaler += (targetScale - newPair.scaler) * 0.45f;
			rewardVideoButtons[i] = newPair;

			rewardVideoButtons[i].parent.transform.localScale = new Vector3(newPair.scaler, newPair.scaler, newPair.scaler);
		}
	}

	/// <summary>
	/// Static count of finished non-ghost rounds since the last revive; Setup increments it and
	/// Revive resets it to 0.
	/// </summary>
	static int timesSinceLastRevive = 0;
	const int REVIVE_REPEAT_RATE = 3;
	GameObject gpgLeaderboardImage = null;
	GameObject gpgSignInImage = null;
	const string LEADERBOARD_ID = "failyleaderboard";
	const string COIN_AD_PLACEMENT_NAME = "DefaultRewardedVideo";
	const string REVIVE_AD_PLACEMENT_NAME = "ReviveAd";
	
	YesNoDialog yesNoDialog = null;
	TimedYesNoDialog reviveDialog = null;
	/// <summary>
	/// Static so it outlives the restart that Revive triggers; the next OnEnable sees it and shows
	/// the revive ad instead of the usual flow.
	/// </summary>
	static bool reviveAdQueued = false;
	const float REVIVE_CHANCE = 0.5f;//between 0 and 1
	const float REVIVE_TIMEOUT = 10;//before prompt closes automatically

	bool allowReplaysAndChallenges = false;

	Animator fadeInAnimator = null;

	int lastAdReward = 0;

	public static event Action onCoinsChanged;
	public static event Action onDisplayed;

	/// <summary>
	/// Looks up every child by hierarchy path and wires the click handlers; a renamed or missing
	/// child makes Find return null and the following GetComponent or gameObject access throws.
	/// </summary>
	void Awake() {
		AdMediation.GetRewardAmount(COIN_AD_PLACEMENT_NAME, 0);

		Transform myTransform = this.transform;

		// Replay and ghost-challenge features are offered only when a replay is being recorded,
		// challenged or played back during the round that just ended.
		allowReplaysAndChallenges = BrakesReplayManager.RecordingReplay() ||
			BrakesReplayManager.ChallengingReplay() ||
			BrakesReplayManager.PlayingReplay();

		this.distanceLabel = myTransform.Find("Distances/Last").GetComponent<Text>();
		this.bestDistanceLabel = myTransform.Find("Distances/Best").GetComponent<Text>();
		this.bestDistanceReward = myTransform.Find("Distances/BestDistanceReward").gameObject;

		this.settingsButton = myTransform.Find("Settings").GetComponent<Button>();
		this.settingsButton.onClick.AddListener(() => {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			HUDManager.instance.GoToScreen(HUDManager.Screen.Settings);
		});

		this.compassButton = myTransform.Find("Compass").GetComponent<Button>();
		this.compassButton.gameObject.SetActive(false);

		this.homeButton = myTransform.Find("Home").GetComponent<Button>();
		this.homeButton.onClick.AddListener(() => {
			Restart(false);
		});

		this.replayButton = myTransform.Find("ReplayKit").GetComponent<Button>();
		this.replayButton.onClick.AddListener(() => {
			ToggleReplayPopup(true);
		});
		this.replayButton.gameObject.SetActive(allowReplaysAndChallenges);

		Transform bottomRowRoot = myTransform.Find("BottomRowButtons");
		this.vehicleButton = bottomRowRoot.Find("VehicleButton").GetComponent<Button>();
		this.vehicleButton.onClick.AddListener(() => {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			EnableInteraction(false);
			GameManager.instance.LoadVehicleSelectionScene(true);
		});

		this.costumeButton = bottomRowRoot.Find("CostumeButton").GetComponent<Button>();
		this.costumeButton.onClick.AddListener(() => {
			AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
			EnableInteraction (false);
			GameManager.instance.LoadCostumeSelectionScene (true);
		});

		this.raceGhostButton = bottomRowRoot.Find("GhostChallengeButton").GetComponent<Button>();
		this.raceGhostButton.onClick.AddListener(() => {
			GhostRetryLast();
		});
		this.raceGhostButton.gameObject.SetActive(allowReplaysAndChallenges);

		this.restartButton = bottomRowRoot.Find("RestartButton").GetComponent<Button>();
		this.restartButton.onClick.AddListener(() => {
			Restart(true);
		});

		// Slot names are built as "BannerSlot_0" plus i+1, so i=0 finds BannerSlot_01 and i=2
		// finds BannerSlot_03.
		for (int i = 0; i < NUM_BANNER_SLOTS; i++) {
			Transform slot = myTransform.Find("BannerSlot_0" + (i + 1));
			this.bannerSlot [i] = slot.gameObject;
			this.bannerSlot_ContentRoot [i] = slot.Find ("Root");
		}

		// Every banner found below goes into allBanners so Setup can deactivate them all; only the
		// optional ones also go into cyclingBannerCandidates.
		List<Transform> allBannerCandidates = new List<Transform>(0);
		rewardVideoButtons.Clear();


		this.prizeBanner = myTransform.Find("PrizeBanner");
		this.prizeNextRoot = this.prizeBanner.Find("NextReward").gameObject;
		this.prizeNextMessage = this.prizeBanner.Find("NextReward/Text").GetComponent<Text>();

		this.prizeReadyRoot = this.prizeBanner.Find("RewardReady").gameObject;
		this.prizeClaimButton = this.prizeBanner.GetComponent<Button>();
		this.prizeClaimButton.onClick.AddListener(() => {
			HUDManager.instance.GoToScreen(HUDManager.Screen.Prize);
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			Analytics.GameOverBanner("PrizeClaim", true);
		});
		// Registered so UpdateButtonPairs scales the ready part of the prize banner when a gamepad
		// selects it.
		rewardVideoButtons.Add(AdButtonPair.Create(this.prizeClaimButton, this.prizeReadyRoot));

		allBannerCandidates.Add(prizeBanner);

		
		this.earnBanner = myTransform.Find("CoinBanner");
		this.earnClaimRoot = this.earnBanner.Find("Reward").gameObject;
		this.earnRewardAmount = this.earnBanner.Find("Reward/Text").GetComponent<Text>();
		this.earnReadyRoot = this.earnBanner.Find("Ready").gameObject;
		this.earnReadyAmount = this.earnBanner.Find("Ready/Coin/Text").GetComponent<Text>();
		this.earnClaimButton = this.earnBanner.GetComponent<Button>();
		this.earnClaimButton.onClick.AddListener(() => {
			// Disabled at once so repeated taps cannot start a second video;
			// OnCoinRewardAdShowResult turns it back on when no reward came through.
			this.earnClaimButton.interactable = false;
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			
			if (AdMediation.IsRewardedVideoAvailable()) {
				EnableInteraction(false);
				GameManager.MuteGame();
				// Input stays locked and the game muted until the video ends: the reward callback
				// unlocks input and the close callback unmutes.
				AdMediation.ShowRewardedVideo((rewardName, rewardAmount) => {
					OnCoinRewardAdShowResult(rewardName, rewardAmount);
				}, () => {
					OnAdClosed();
				}, COIN_AD_PLACEMENT_NAME, "Credits", 20);
				
				Analytics.GameOverBanner("CoinReward", true);
			} else {
				// With no video available the tap just removes the coin banner from its slot.
				RemoveBanner(this.earnBanner);
			}
		});
		rewardVideoButtons.Add(AdButtonPair.Create(this.earnClaimButton,this.earnReadyRoot));

		allBannerCandidates.Add(earnBanner);

		
		// Banners in this list compete for whatever slots the prize and coin banners leave free.
		List<Transform> cyclingBannerCandidates = new List<Transform>(0);
		this.playFailyTumblerBanner = myTransform.Find("PlayFailyTumbler");
		this.playFailyTumblerBannerButton = playFailyTumblerBanner.GetComponent<Button>();
		this.playFailyTumblerBannerButton.onClick.AddListener(() => {
			string url = string.Empty;
			url = "https://play.google.com/store/apps/details?id=com.spungegames.failytumbler";
			// Each of the three store banners routes through CheckOutOtherGame, which asks for
			// confirmation before leaving the app and logs the choice under the given tag.
			this.CheckOutOtherGame(String.Format(Translation.Get("common.tryourothergame"),"Faily Tumbler"),url,"PlayFailyTumbler");
		});
		playFailyTumblerBanner.Find("Share/Text").GetComponent<Text>().text = string.Format(Translation.Get("gameoverscreen.get"), "Faily Tumbler");
		rewardVideoButtons.Add(AdButtonPair.Create(playFailyTumblerBannerButton, playFailyTumblerBanner.Find("Share").gameObject));
		cyclingBannerCandidates.Add(playFailyTumblerBanner);
		allBannerCandidates.Add(playFailyTumblerBanner);

		this.playFailyBrakesBanner = myTransform.Find("PlayFailyBrakes");
		this.playFailyBrakesBannerButton = playFailyBrakesBanner.GetComponent<Button>();
		this.playFailyBrakesBannerButton.onClick.AddListener(() => {
			string url = string.Empty;
			url = "https://play.google.com/store/apps/details?id=com.spungegames.failybrakes";
			this.CheckOutOtherGame(String.Format(Translation.Get("common.tryourothergame"),"Faily Brakes"),url,"PlayFailyBrakes");
		});
		playFailyBrakesBanner.Find("Share/Text").GetComponent<Text>().text = string.Format(Translation.Get("gameoverscreen.get"), "Faily Brakes");
		rewardVideoButtons.Add(AdButtonPair.Create(playFailyBrakesBannerButton, playFailyBrakesBanner.Find("Share").gameObject));
		cyclingBannerCandidates.Add(playFailyBrakesBanner);
		allBannerCandidates.Add(playFailyBrakesBanner);

		this.playFailyRiderBanner = myTransform.Find("PlayFailyRider");
		this.playFailyRiderBannerButton = playFailyRiderBanner.GetComponent<Button>();
		this.playFailyRiderBannerButton.onClick.AddListener(() => {
			string url = string.Empty;
			url = "https://play.google.com/store/apps/details?id=com.spungegames.failybikes";
			this.CheckOutOtherGame(String.Format(Translation.Get("common.tryourothergame"),"Faily Rider"),url,"PlayFailyRider");
		});
		playFailyRiderBanner.Find("Share/Text").GetComponent<Text>().text = string.Format(Translation.Get("gameoverscreen.get"), "Faily Rider");
		rewardVideoButtons.Add(AdButtonPair.Create(playFailyRiderBannerButton, playFailyRiderBanner.Find("Share").gameObject));
		cyclingBannerCandidates.Add(playFailyRiderBanner);
		allBannerCandidates.Add(playFailyRiderBanner);

		this.ghostBanner = myTransform.Find("GhostBanner");
		this.ghostBannerButton = ghostBanner.GetComponent<Button>();
		this.ghostBannerButton.onClick.AddListener(() => {
			Analytics.GameOverBanner("GhostBanner", true);
			GhostRetryLast();
		});
		rewardVideoButtons.Add(AdButtonPair.Create(ghostBannerButton, ghostBanner.Find("RaceGhost").gameObject));
		cyclingBannerCandidates.Add(ghostBanner);
		allBannerCandidates.Add(ghostBanner);

		this.replayBanner = myTransform.Find("ReplayBanner");
		this.replayBannerButton = replayBanner.GetComponent<Button>();
		this.replayBannerButton.onClick.AddListener(() => {
			Analytics.GameOverBanner("ReplayBanner", true);
			ToggleReplayPopup(true);
		});
		rewardVideoButtons.Add(AdButtonPair.Create(replayBannerButton, replayBanner.Find("Share").gameObject));
		cyclingBannerCandidates.Add(replayBanner);
		allBannerCandidates.Add(replayBanner);

		// Both arrays are fixed here; OnEnable rebuilds rotatingBannersIters whenever its length
		// differs from rotatingBanners.
		rotatingBanners = cyclingBannerCandidates.ToArray();
		allBanners = allBannerCandidates.ToArray();


		this.leaderboardButton = myTransform.Find("Leaderboard").GetComponent<Button>();
		this.gpgLeaderboardImage = this.leaderboardButton.transform.Find("GPGLeaderboard").gameObject;
		this.gpgSignInImage = this.leaderboardButton.transform.Find("GPGSignIn").gameObject;
		this.leaderboardButton.transform.Find("Image").gameObject.SetActive(false);
		this.leaderboardButton.onClick.AddListener(() => {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			// When already signed in the leaderboard opens; when UserSignInComplete holds a new
			// sign-in is started; otherwise the tap only plays the sound.
			if (GameCenter_GPGSManager.UserSignedIn) {
				Leaderboards.Show(LEADERBOARD_ID);
			} else if (GameCenter_GPGSManager.UserSignInComplete){//Sign user if not already attempted
				GameCenter_GPGSManager.SignIn();
			}
		});


		this.sharePopupRoot = myTransform.Find("SharePopup");
		this.sharePopupRoot.Find("Root/Header/Exit").GetComponent<Button>().onClick.AddListener(
			() => ToggleReplayPopup(false));
		this.sharePopupReplayKitButton = sharePopupRoot.Find("Root/InfoFields/TopItemRow/ReplayKit").GetComponent<Button>();
		this.sharePopupReplayKitButton.gameObject.SetActive(false);
		this.sharePopupWatchReplayButton = sharePopupRoot.Find("Root/InfoFields/TopItemRow/WatchReplay").GetComponent<Button>();
		this.sharePopupWatchReplayButton.onClick.AddListener(() => this.ReplayButton());
		this.sharePopupShareReplayButton = sharePopupRoot.Find("Root/InfoFields/BottomItemRow/ShareReplay").GetComponent<Button>();
		this.sharePopupLeaderboardsButton = sharePopupRoot.Find("Root/InfoFields/BottomItemRow/ToLeaderboards").GetComponent<Button>();
		// The whole bottom row of the share popup is hidden, along with the share and leaderboard
		// buttons in it.
		this.sharePopupRoot.Find("Root/InfoFields/BottomItemRow").gameObject.SetActive(false);
		this.sharePopupShareReplayButton.gameObject.SetActive(false);
		this.sharePopupLeaderboardsButton.gameObject.SetActive(false);

		this.fadeInAnimator = GetComponent<Animator>();

		this.presentNextRewardText = myTransform.Find("Present/Text").GetComponent<Text>();

		// These arrays set the left-to-right order used for gamepad linking and the vertical links
		// to the banner column.
		this.bottomRowOfButtons = new Button[] {this.vehicleButton, this.costumeButton, raceGhostButton, this.restartButton};
		this.topRowOfButtons = new Button[] {this.settingsButton, this.compassButton, this.leaderboardButton, this.replayButton, this.homeButton};


		// The yes/no dialog is found under this screen's parent, so it is shared with sibling
		// screens; the revive dialog is this screen's own child.
		yesNoDialog = new YesNoDialog(transform.parent.Find("YesNoDialog"));
		reviveDialog = new TimedYesNoDialog(myTransform.Find("ReviveDialog"));
	}

	/// <summary>
	/// Sends the combined travelled and thrown distance of the last round to GameData.Revive, marks
	/// the game as reviving and restarts; recording is switched off for the revived run.
	/// </summary>
	void Revive() {
		GameManager.reviving = true;

		GameData.Revive(travelledDistanceLastRound + thrownDistanceLastRound);

		timesSinceLastRevive = 0;//reset

		BrakesReplayManager.NotifyOnGameEnd();
		BrakesReplayManager.DisableRecordingNextRun();
		Restart(true);
	}

	/// <summary>
	/// Opening hides the banner slots and locks the main buttons; closing does the reverse.
	/// </summary>
	void ToggleReplayPopup(bool on) {
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);

		// When none of the popup's three actions is active the popup would offer nothing, so the
		// replay is played straight away instead of opening it.
		if (on && !sharePopupReplayKitButton.gameObject.activeSelf &&
			!this.sharePopupLeaderboardsButton.gameObject.activeSelf &&
			!this.sharePopupShareReplayButton.gameObject.activeSelf) {
			ReplayButton();
			return;
		}

		this.sharePopupRoot.gameObject.SetActive(on);
		EnableInteraction(!on);
		for (int i=0; i<bannerSlot.Length; ++i) {
			this.bannerSlot[i].SetActive(!on);
		}
	}



	/// <summary>
	/// The confirm callback logs the tag as accepted and opens the link; the cancel callback logs
	/// it as declined.
	/// </summary>
	void CheckOutOtherGame(string text, string url, string analyticsTag) {
		yesNoDialog.Activate(text,
			Translation.Get("popup.okay"),Translation.Get("common.buyoutads.cancel"),
			() => {
				Analytics.GameOverBanner(analyticsTag, true);
				Application.OpenURL(url);
			}, () => {
				Analytics.GameOverBanner(analyticsTag, false);
			});
	}

	void ShowLeaderboardsButton() {
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
	}

	void ReplayShareButton() {
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
	}

	void ReplayKitButton() {
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		GameManager.MuteGame();
		ReplayManager.ShowUI((RectTransform)sharePopupRoot, GameManager.UnmuteGame);
	}

	/// <summary>
	/// Ends the current replay bookkeeping, queues the current replay for viewing and restarts;
	/// Restart sees bReplayNext and skips the trial-offer branch.
	/// </summary>
	void ReplayButton() {
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		
		BrakesReplayManager.NotifyOnGameEnd();
		BrakesReplayManager.ViewThisReplayNext(BrakesReplayManager.currentReplay);
		Restart(true);
	}

	/// <summary>
	/// While recording or watching, the run just shown becomes the ghost; while challenging, the
	/// longer of the run and its ghost becomes the next ghost.
	/// </summary>
	void GhostRetryLast() {
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		
		if (BrakesReplayManager.RecordingReplay() || BrakesReplayManager.PlayingReplay()) {
			BrakesReplayManager.NotifyOnGameEnd();
			BrakesReplayManager.ChallengeThisReplayNext(BrakesReplayManager.currentReplay);
		} else if (BrakesReplayManager.ChallengingReplay()) {
			BrakesReplayManager.NotifyOnGameEnd();
			// For example, a current run of 250 against a ghost of 300 keeps the 300 ghost, while
			// 320 against 300 makes the new run the ghost.
			BrakesReplay replay = (BrakesReplayManager.currentReplay.distance >
				BrakesReplayManager.ghostReplay.distance ? BrakesReplayManager.currentReplay :
				BrakesReplayManager.ghostReplay);
			BrakesReplayManager.ChallengeThisReplayNext(replay);
		}

		// Restart runs even when no replay mode was active, and then it acts as a plain quick
		// restart.
		Restart (true);
	}

	/// <summary>
	/// Stops the fade animator and unlocks the buttons; OnDisable re-enables the animator for the
	/// next showing.
	/// </summary>
	void onFadeInOver() {
		fadeInAnimator.enabled = false;
		EnableInteraction(true);
	}

	/// <summary>
	/// The sign-in event is static, so without this the handler would keep firing on a destroyed
	/// screen.
	/// </summary>
	void OnDestroy () {
		GameCenter_GPGSManager.SignedInEvent -= this.OnUserSignedIn;
	}

	/// <summary>
	/// Covers the top and bottom row buttons only; banner buttons keep their own interactable
	/// state.
	/// </summary>
	void EnableInteraction (bool enable) {
		this.settingsButton.interactable = enable;
		this.compassButton.interactable = enable;
		this.homeButton.interactable = enable;
		this.vehicleButton.interactable = enable;
		this.costumeButton.interactable = enable;
		this.raceGhostButton.interactable = enable;
		this.restartButton.interactable = enable;
		this.leaderboardButton.interactable = enable;
		this.replayButton.interactable = enable;

		// Navigation links are rebuilt only on unlock, because the banner check skips buttons that
		// are not interactable.
		if (enable) {
			RefreshTopAndBottomButtonsForControllerNavigation();
			RefreshBannerButtonsForControllerNavigation();
		}
	}

	/// <summary>
	/// A pending revive, replay or challenge skips the trial offer; a finished trial sends the
	/// player to vehicle selection unless a replay or revive is pending; every other case restarts
	/// the game.
	/// </summary>
	void Restart (bool quickRestart) {
		AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
		EnableInteraction (false);

		if (!GameManager.reviving && !BrakesReplayManager.bReplayNext && !BrakesReplayManager.bChallengeNext) {
			StartScreen.quickRestart = quickRestart;
			// When a trial is available and its offer sets up, the trial screen replaces the
			// restart and nothing else runs.
			if (GameData.IsTrialAvailable() && VehicleTrialScreen.SetupTrialOffer()) {
				HUDManager.instance.GoToScreen (HUDManager.Screen.VehicleTrial);
				return;
			}
		}

		if (GameData.IsTrialComplete() && !BrakesReplayManager.bReplayNext && !GameManager.reviving) {
			GameManager.instance.LoadVehicleSelectionScene(true);
		} else {
			StartScreen.quickRestart = quickRestart;
			GameManager.instance.Restart(false, true);
		}
	}

	void OnAdClosed() {
		GameManager.UnmuteGame();
	}

	/// <summary>
	/// Only a reward named "Credits" with a positive amount pays out; any other result re-checks
	/// the coin banner and re-enables its button if a video is still on offer.
	/// </summary>
	void OnCoinRewardAdShowResult(string rewardName, int rewardAmount) {
		if (rewardName == "Credits" && rewardAmount > 0) {
			this.lastAdReward = rewardAmount;
			// The amount credited is capped at 100, while the label below shows the amount the ad
			// reported.
			GameData.AddCoinsByAd (Mathf.Min (100, rewardAmount));
			GameData.Save();
			GameManager.DelayInterstitialAd();
			
			earnReadyRoot.SetActive(false);
			earnRewardAmount.text = String.Format(Translation.Get("gameoverscreen.adreward"), rewardAmount);
			earnClaimRoot.SetActive(true);
			// The banner is already placed, so ShowBanner just replays its slot's activation to
			// reveal the claimed state.
			ShowBanner (earnBanner);

			if (onCoinsChanged != null) {
				onCoinsChanged.Invoke();
			}
		} else {
			if (UpdateEarnBanner()) {
				ShowBanner (earnBanner);
				this.earnClaimButton.interactable = true;
			}
		}
		EnableInteraction (true);

		// lastAdReward keeps the most recent paid amount, so the coin effect starts from the claim
		// button and plays whenever it is above 0.
		if (this.lastAdReward > 0) {
			CoinBlinger.instance.SpawnBling (CoinBlinger.instance.canvasRect.InverseTransformPoint (
				this.earnClaimButton.transform.position), this.lastAdReward);
			AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.PresentAwardMedium);
		}
	}

	/// <summary>
	/// The revive ad's reward values are not used; the result only unlocks input and starts the
	/// banner reveal.
	/// </summary>
	void OnReviveAdShowResult(string rewardName, int rewardAmount) {
		EnableInteraction(true);

		ShowBanners ();
	}

	/// <summary>
	/// Reports at most once per screen instance; the score is stored in thousandths, so 123.4
	/// becomes 123400.
	/// </summary>
	void OnUserSignedIn (bool signedIn) {
		if (signedIn && !scoreReported) {
			Leaderboards.ReportScore(LEADERBOARD_ID, (long)(GameData.travelledDistance * 1000), true, null);
			scoreReported = true;
		}
		this.gpgLeaderboardImage.SetActive(signedIn);
		this.gpgSignInImage.SetActive(!signedIn);
	}

	float travelledDistanceLastRound = 0;
	float thrownDistanceLastRound = 0;

	/// <summary>
	/// hasBeenEnabled makes this run once per instance, so going to Settings or the Prize screen
	/// and back does not apply stats, save, or report the score again.
	/// </summary>
	void Setup() {
		if (this.hasBeenEnabled) return;
		this.hasBeenEnabled = true;

		// The distances are copied before ResetSessionStats clears them, so the label, the score
		// report and Revive all use the finished round's values.
		this.travelledDistanceLastRound = GameData.travelledDistance;
		this.thrownDistanceLastRound = GameData.thrownDistance;

		// During playback the label shows whichever is larger, the live distance or the distance
		// stored with the replay.
		if (BrakesReplayManager.PlayingReplay()) {
			this.travelledDistanceLastRound = Mathf.Max(this.travelledDistanceLastRound, BrakesReplayManager.currentReplay.distance);
		}
		this.distanceLabel.text = this.travelledDistanceLastRound.ToString("F0");


		DraranorCompass.ApplySessionStats();
		DraranorCompass.EndRound();

		DraranorCompass.SetNotificationsAllowed(DraranorCompass.NotificationType.Toast);
		
		// Stats, achievements and the revive counter are updated only when the player's vehicle is
		// not a ghost.
		if(!GameManager.instance.playerVehicle.bGhost)
		{
			GameData.ApplySessionStats();
			GameData.Save();
			
			GameData.ApplyAchievements();
			timesSinceLastRevive++;
		}
		
		GameData.ResetSessionStats ();



		// Subscribed once here and removed in OnDestroy; OnUserSignedIn covers a sign-in that
		// finishes after the screen appears.
		GameCenter_GPGSManager.SignedInEvent += this.OnUserSignedIn;
		if (GameCenter_GPGSManager.UserSignedIn) {

			Leaderboards.ReportScore(LEADERBOARD_ID, (long)(travelledDistanceLastRound * 1000), true, null);
			scoreReported = true;

		}
		gpgLeaderboardImage.SetActive(GameCenter_GPGSManager.UserSignedIn);
		gpgSignInImage.SetActive(!GameCenter_GPGSManager.UserSignedIn);

		if (BrakesReplayManager.PlayingReplay()) {
			Analytics.GameReplay();
		} else {
			Analytics.GameOver(travelledDistanceLastRound, BrakesReplayManager.ChallengingReplay());
		}

		// Every slot and banner starts hidden so OnEnable can place banners and ShowBanners can
		// reveal the slots in order.
		for (int i=0; i<this.bannerSlot.Length; ++i) {
			this.bannerSlot[i].SetActive(false);
		}
		for (int i=0; i<this.allBanners.Length; ++i) {
			this.allBanners[i].gameObject.SetActive(false);
		}

		// Only the Hours and Minutes parts of the span are shown, so whole days are not included
		// in the text.
		TimeSpan presentTime = GameData.TimeToNextPresent();
		// READY once the present is due.
		this.presentNextRewardText.text = presentTime > TimeSpan.Zero ? 
			String.Format(Translation.Get("gameoverscreen.tillnextpresent"), presentTime.Hours, presentTime.Minutes)
			: "READY!";

		// The popup's top row is hidden during playback, because watching that same replay again
		// is pointless.
		this.sharePopupRoot.Find("Root/InfoFields/TopItemRow").gameObject.SetActive(!BrakesReplayManager.PlayingReplay());
	}

	void RefreshTopAndBottomButtonsForControllerNavigation() {
		Gamepad.LinkButtonsHorizontally(this.topRowOfButtons);
		Gamepad.LinkButtonsHorizontally(this.bottomRowOfButtons);
	}

	/// <summary>
	/// Builds gamepad links for the banner column: top buttons go down to the first interactive
	/// banner, banners link to each other, and the last banner goes down to the ghost challenge
	/// button.
	/// </summary>
	void RefreshBannerButtonsForControllerNavigation() {
		Navigation[] bottomRowNavs = null;
		Button[] allButtons = null;

		// Slots fill from the front, so the first empty slot marks the count: slots 0 and 1 filled
		// with 2 empty gives numBanners 2.
		int numBanners = bannerSlot_ContentRoot.Length;
		for (int i=0; i<this.bannerSlot_ContentRoot.Length; ++i) {
			if (bannerSlot_ContentRoot[i].childCount == 0) {
				numBanners = i;
				break;
			}
		}

		allButtons = new Button[numBanners];
		bottomRowNavs = new Navigation[numBanners];

		// With no banners the top and bottom rows keep whatever vertical links they already had.
		if (allButtons.Length == 0) return;

		for (int i=0; i<allButtons.Length; ++i) {//grab all our buttons and grab their nav modes
			allButtons[i] = bannerSlot_ContentRoot[i].GetComponentInChildren<Button>(true);

			// A slot whose banner is not interactable becomes a null entry, which the linking loop
			// skips so it never becomes a navigation target.
			if (allButtons[i] != null) {//get rid of our button if non-interactive
				if (!allButtons[i].interactable) {
					allButtons[i] = null;
					continue;
				}

				bottomRowNavs[i] = allButtons[i].navigation;
				// Navigation is a struct, so these are copies; they are edited here and written
				// back to the buttons after linking.
				bottomRowNavs[i].mode = Navigation.Mode.Explicit;
			}
		}

		
		Button firstButton = null;
		Button lastButton = null;
		// For each valid slot it finds the next valid one and links them both ways; the first
		// valid slot also goes up to the home button.
		for (int i=0; i<allButtons.Length; ++i) {//fully link our two horizontal rows of buttons
			if (allButtons[i] == null) continue;//when invalid, just skip

			if (firstButton == null) {
				firstButton = allButtons[i];
				bottomRowNavs[i].selectOnUp = homeButton;
			}

			int j = i + 1;
			for (; j<allButtons.Length; ++j) {//search from start to end for next valid slot
				if (allButtons[j] != null) break;
			}
			if (j < allButtons.Length) {
				bottomRowNavs[i].selectOnDown = allButtons[j];
				bottomRowNavs[j].selectOnUp = allButtons[i];
				
			} else {//otherwise, last interactive one is always going down to our ghost challenge button
				// Once no later valid slot exists this is the bottom of the column, so the loop
				// ends.
				lastButton = allButtons[i];
				bottomRowNavs[i].selectOnDown = raceGhostButton;
				break;//by definition this is the last row button we are interested in
			}
		}
		// Writes the edited navigation copies back; null entries keep their old settings.
		for (int i=0; i<allButtons.Length; ++i) {
			if (allButtons[i] != null) {
				allButtons[i].navigation = bottomRowNavs[i];
			}
		}
		// Top buttons that are not interactable are skipped; when no banner is valid firstButton
		// is null and their down link is cleared.
		for (int i=0; i<this.topRowOfButtons.Length; ++i) {//link up our buttons to touch first button in banner row
			if (this.topRowOfButtons[i].interactable) {
				Navigation topRowNav = this.topRowOfButtons [i].navigation;
				topRowNav.selectOnDown = firstButton;
				this.topRowOfButtons [i].navigation = topRowNav;
			}
		}
		for (int i=0; i<this.bottomRowOfButtons.Length; ++i) {
			if (this.bottomRowOfButtons[i].interactable) {
				Navigation bottomRowNav = this.bottomRowOfButtons [i].navigation;
				bottomRowNav.selectOnUp = lastButton;
				this.bottomRowOfButtons [i].navigation = bottomRowNav;
			}
		}
	}


	/// <summary>
	/// Subscribed here and removed in OnDisable, so the prize banner is re-checked after each coin
	/// effect only while the screen is visible.
	/// </summary>
	void OnEnable() {
		CoinBlinger.onFinishedBling += this.EvaluatePrizeBanner;
		
		if (onDisplayed != null) {
			onDisplayed.Invoke();
		}

		// Jumps the intro animation to its end when the previous screen was not Crashed, so the
		// screen appears at once.
		if (HUDManager.instance.GetLastScreen () != HUDManager.Screen.Crashed) {
			GetComponent<Animator> ().Play ("GameOverScreenIn", 0, 1.0f);
		}
		GameManager.gameOver = true;
		
		Gamepad.SetFirstButtonForNavigation(restartButton);

		// Setup must run before banner selection, since it hides every slot and banner first.
		Setup();

		this.bestDistanceReward.SetActive(false);
		if (GameManager.instance.bestDistanceAtStart > 0)
		{
			this.bestDistanceLabel.text = String.Format (Translation.Get ("gameoverscreen.best"), GameData.GetTravelledDistanceMax ().ToString ("F0"));
			// The best-distance reward shows only when the stored best exceeds the best at round
			// start, and bestDistanceAwarded keeps it from showing again on later enables.
			if (GameData.GetTravelledDistanceMax () > GameManager.instance.bestDistanceAtStart && !bestDistanceAwarded) {
				this.bestDistanceReward.SetActive(!this.bestDistanceAwarded);
				this.bestDistanceAwarded = true;
			}
		}

		
		// Starts as the identity order 0..n-1; with five rotating banners that is 0,1,2,3,4.
		if (rotatingBannersIters == null || rotatingBannersIters.Length != this.rotatingBanners.Length) {
			rotatingBannersIters = new int[this.rotatingBanners.Length];
			for (int i=0; i<this.rotatingBanners.Length; ++i) {
				rotatingBannersIters[i] = i;
			}
		}
		

		int numBannersActivated = 0;

		// Back from the prize screen the banner is still in its slot: it now shows the coins left,
		// or leaves when no prize is left to win.
		if (this.prizeBanner.parent != this.transform && !UpdatePrizeBanner()) {
			RemoveBanner(this.prizeBanner);
		}
		// The prize banner is tried before the coin banner, so it takes the first slot when
		// eligible.
		if (IsBannerEligible(this.prizeBanner)) {
			AddBanner(this.prizeBanner);
			numBannersActivated++;
		}
		// Checking the coin banner can already place it, because UpdateEarnBanner calls AddBanner;
		// the AddBanner here then returns early but the count still rises.
		if (IsBannerEligible(this.earnBanner)) {
			AddBanner(this.earnBanner);
			numBannersActivated++;
		}

		// Keeps the static index valid when the number of rotating banners has changed since it
		// was last saved.
		lastBanner = Mathf.Clamp(lastBanner, 0, this.rotatingBanners.Length - 1);//to account for when we add a new banner
		int startingBanner = lastBanner;

		// Walks the rotation order until the slots are full or it has come back to startingBanner;
		// banners already placed fail the eligibility check, so none is added twice.
		while (numBannersActivated < GameOverScreen.NUM_BANNER_SLOTS) {
			Transform checkBanner = rotatingBanners[rotatingBannersIters[lastBanner]];
			if (IsBannerEligible(checkBanner)) {
				AddBanner(checkBanner);
				numBannersActivated++;
			}
			
			lastBanner++;
			lastBanner %= rotatingBannersIters.Length;

			// Each time the index wraps to 0 the order is shuffled by swapping each entry with a
			// random one, so the next pass tries banners in a new order.
			if (lastBanner == 0) {//scramble banner order
				System.Random prng = new System.Random();

				for (int i=0; i<rotatingBannersIters.Length; ++i) {
					int nextIndex = prng.Next(0, rotatingBannersIters.Length);
					int temp = rotatingBannersIters[i];
					rotatingBannersIters[i] = rotatingBannersIters[nextIndex];
					rotatingBannersIters[nextIndex] = temp;
				}
			}

			// With five rotating banners and a start of 3 the walk tries positions 3,4,0,1,2 and
			// then stops, even if slots are still free.
			if (startingBanner == lastBanner) break;
		}


		// A queued revive ad plays on the game over that follows the revive restart; if no video
		// is ready the banners show instead.
		if (reviveAdQueued) {
			//attempt to show ad but if it can't be shown just show banners
			reviveAdQueued = false;
			if (!this.ShowReviveAd()) {
				this.ShowBanners();
			}
		}
		//allow revive only if we don't currently have it queued up, we have a previous run to revive, and we have not just revived
		//Also, allow only one revive per 3 consecutive play sessions
		else if (AdMediation.IsRewardedVideoAvailable() && !BrakesReplayManager.ChallengingReplay() &&
			!BrakesReplayManager.PlayingReplay() && timesSinceLastRevive >= REVIVE_REPEAT_RATE && new System.Random().NextDouble() < REVIVE_CHANCE) {
			// Confirming queues the ad and revives at once, so the ad plays on the next game over;
			// declining or letting the prompt time out shows the banners.
			reviveDialog.Activate(Translation.Get("gameoverscreen.revive.popup"),
				Translation.Get("popup.sure"), Translation.Get("popup.cancel"),
				() => {
					reviveAdQueued = true;
					this.Revive();
				}, () => {
					Analytics.GameOverBanner("ReviveBanner", false);
					this.ShowBanners();
				}, REVIVE_TIMEOUT);
		} else {
			this.ShowBanners();
		}
	}

	/// <summary>
	/// Returns false without side effects when no video is ready; otherwise it locks input and
	/// mutes until the ad's callbacks run.
	/// </summary>
	bool ShowReviveAd() {
		if (AdMediation.IsRewardedVideoAvailable()) {
			EnableInteraction(false);
			GameManager.MuteGame();
			AdMediation.ShowRewardedVideo((rewardName, rewardAmount) => {
				OnReviveAdShowResult(rewardName, rewardAmount);
			}, () => {
				OnAdClosed();
			}, REVIVE_AD_PLACEMENT_NAME, "Revive", 1);
			Analytics.GameOverBanner("ReviveBanner", true);

			return true;
		}
		return false;
	}

	/// <summary>
	/// Decides whether a banner may take a slot; for the coin and prize banners it also refreshes
	/// their content as a side effect.
	/// </summary>
	bool IsBannerEligible(Transform rootTransform) {
		// A banner already under a slot is not eligible, which also keeps placed banners from
		// being placed again.
		if (rootTransform.parent != this.transform) return false;//confirm this is a valid banner

		if (rootTransform == this.earnBanner) {
			return !BrakesReplayManager.PlayingReplay() && UpdateEarnBanner();
		} else if (rootTransform == this.prizeBanner) {
			return UpdatePrizeBanner();
		} else if (rootTransform == this.replayBanner) {
			return this.allowReplaysAndChallenges;
		} else if (rootTransform == this.ghostBanner) {
			return this.allowReplaysAndChallenges;
		} else if (rootTransform == this.playFailyBrakesBanner) {
			return true;
		} else if (rootTransform == this.playFailyRiderBanner) {
			return false;
		}

		return true;
	}

	void OnDisable() {
		fadeInAnimator.enabled = true;
		CoinBlinger.onFinishedBling -= this.EvaluatePrizeBanner;
	}

	/// <summary>
	/// A placed banner's parent is a slot's Root, whose parent is the slot object itself.
	/// </summary>
	GameObject GetSlotForBanner(Transform banner) {
		return banner.parent.parent.gameObject;
	}

	/// <summary>
	/// Returns the banner to the screen root, which marks it free again, and hides the slot it was
	/// in.
	/// </summary>
	void RemoveBanner(Transform banner) {
		banner.gameObject.SetActive(false);
		if (banner.parent == this.transform) return;//already removed
		GetSlotForBanner(banner).SetActive(false);
		banner.SetParent(this.transform, false);
	}
	/// <summary>
	/// Puts the banner in the first empty slot at the local origin; when every slot is full nothing
	/// happens and the banner stays free.
	/// </summary>
	void AddBanner(Transform banner) {
		if (banner.parent != this.transform) return;//already added
		for (int i=0; i<bannerSlot_ContentRoot.Length; ++i) {
			if (bannerSlot_ContentRoot[i].childCount == 0) {
				banner.SetParent(bannerSlot_ContentRoot[i], false);
				banner.localPosition = Vector3.zero;
				banner.gameObject.SetActive(true);
				break;
			}
		}
	}
	/// <summary>
	/// Switching the slot off and on again replays whatever runs when it activates, so a changed
	/// banner is revealed again.
	/// </summary>
	void ShowBanner(Transform banner) {
		if (banner.parent == this.transform) return;//never added or already deactivated

		GameObject slot = GetSlotForBanner(banner);
		slot.SetActive(false);
		slot.SetActive(true);
	}

	//pop in banners one at a time
	int bannerSequenceIndex = 0;
	bool sequencingBanners = false;
	float nextBannerTime = 0.0f;
	

	/// <summary>
	/// Hides every slot and restarts the reveal; moving the start time back one delay makes the
	/// first slot appear on the next Update.
	/// </summary>
	void ShowBanners() {
		for (int i=0; i<this.bannerSlot.Length; ++i) {
			this.bannerSlot[i].SetActive(false);
		}
		this.bannerSequenceIndex = 0;
		this.nextBannerTime = Time.unscaledTime - bannerSequenceDelay;
		this.sequencingBanners = true;
	}
	/// <summary>
	/// Uses unscaled time so the reveal runs even while game time is paused; an empty slot is
	/// skipped but still takes one delay step.
	/// </summary>
	void UpdateBannerSequence() {
		if (Time.unscaledTime < nextBannerTime) return;

		if (bannerSlot_ContentRoot[bannerSequenceIndex].childCount > 0) {
			AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_WooshIn);
			this.bannerSlot[bannerSequenceIndex].SetActive(true);
		}
		this.nextBannerTime = Time.unscaledTime + GameOverScreen.bannerSequenceDelay;
		this.bannerSequenceIndex++;

		// After the last slot the reveal stops and the outro plays once.
		if (bannerSequenceIndex >= this.bannerSlot.Length) {
			this.sequencingBanners = false;
			AudioManager.instance.PlayOutro(false);
		}
	}

	void Update() {
		if (sequencingBanners) {
			UpdateBannerSequence();
		}

		// The gamepad back button closes the share popup only while it is open.
		if (Gamepad.GetButtonDown(Gamepad.Button.BACK) && this.sharePopupRoot.gameObject.activeSelf) {
			ToggleReplayPopup(false);
		}
	}

	void FixedUpdate() {
		UpdateButtonPairs();
	}


	/// <summary>
	/// Called after each coin effect; the banner is re-revealed only while the share popup is
	/// closed.
	/// </summary>
	void EvaluatePrizeBanner() {
		if (UpdatePrizeBanner() && !this.sharePopupRoot.gameObject.activeSelf) {
			ShowBanner(this.prizeBanner);
		}
	}
	
	/// <summary>
	/// Returns false when no prize car or costume is left; at 100 coins or more the claim is ready,
	/// and below that the remaining amount is shown.
	/// </summary>
	bool UpdatePrizeBanner() {
		if (GameData.GetEligiblePrizeCars().Length + GameData.GetEligiblePrizeCostumes().Length == 0) {
			return false;//just quit without activating our banner
		}
		if (GameData.GetTotalCoinCount() >= 100) {
			this.prizeReadyRoot.SetActive(true);
			this.prizeNextRoot.SetActive(false);
			this.prizeClaimButton.interactable = true;
		} else {
			this.prizeClaimButton.interactable = false;
			// A banner not yet visible with fewer than 80 coins is held back 80% of the time; at
			// 65 coins it usually stays hidden, while at 90 coins it always shows "10" still to
			// earn.
			if (!this.prizeBanner.gameObject.activeSelf && GameData.GetTotalCoinCount() < 80 && UnityEngine.Random.value < 0.8f) {
				return false;
			}
			
			this.prizeNextMessage.text = String.Format(Translation.Get("gameoverscreen.tillnextprize"), 100 - GameData.GetTotalCoinCount());
			this.prizeNextRoot.SetActive(true);
			this.prizeReadyRoot.SetActive(false);
		}
		return true;
	}

	//this should either show a pre-claimed coin reward or allow us to claim one
	bool UpdateEarnBanner() {
		// A reward that was already claimed keeps the banner eligible, so the claimed amount stays
		// on screen.
		if (this.earnClaimRoot.activeSelf) return true;
		if (BrakesReplayManager.PlayingReplay()) return false;

		// The banner is offered only when a video is ready and the placement reports a positive
		// amount; in that case it is also placed in a slot, otherwise removed from any slot.
		int earnAdAmount = AdMediation.GetRewardAmount(COIN_AD_PLACEMENT_NAME, 0);
		if (AdMediation.IsRewardedVideoAvailable()
			&& earnAdAmount > 0) {
			earnReadyAmount.text = earnAdAmount.ToString();
			this.earnReadyRoot.SetActive(true);
			this.AddBanner(this.earnBanner);
			return true;
		}
		this.RemoveBanner(this.earnBanner);
		return false;
	}
}
