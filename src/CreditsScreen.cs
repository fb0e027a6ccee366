/*
 * Shows the credits with a route back to settings, translating the English role headings in the
 * credits text once at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsScreen : MonoBehaviour {
	Button backButton;
	public Text targetText;
	// Use this for initialization
	void Awake () {
		backButton = transform.Find("Back").GetComponent<Button>();
		backButton.onClick.AddListener( delegate {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
			HUDManager.instance.GoToScreen(HUDManager.Screen.Settings);
		});

		// Awake overwrites whatever was assigned to targetText in the inspector, and Start reads
		// it only afterwards.
		targetText = transform.Find("Text (1)/RiderCredits").GetComponent<Text>();
	}

	void Start(){
		LocalizeCredits();
	}

	void OnEnable() {
		Gamepad.SetFirstButtonForNavigation(backButton);
	}
	
	void Update() {
		// The gamepad back button does the same as the Back button.
		if( Gamepad.GetButtonDown(Gamepad.Button.BACK) ) {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
			HUDManager.instance.GoToScreen(HUDManager.Screen.Settings);
		}
	}

	/// <summary>
	/// Plain substring replacement in a fixed order: "Lead 3D Artist" is replaced before "3D Art",
	/// which it contains, or the shorter heading's replacement would break it up.
	/// </summary>
	void LocalizeCredits(){
		string words = targetText.text;
		words = words.Replace("Created By", Translation.Get("credits.createdby"));
		words = words.Replace("Producers", Translation.Get("credits.producers"));
		words = words.Replace("Lead Designer", Translation.Get("credits.leaddesigner"));
		words = words.Replace("Lead Programmer", Translation.Get("credits.leadprogrammer"));
		words = words.Replace("Lead 3D Artist", Translation.Get("credits.leadartist"));
		words = words.Replace("Programming", Translation.Get("credits.programming"));
		words = words.Replace("3D Art", Translation.Get("credits.3dart"));
		words = words.Replace("Marketing & Social Media", Translation.Get("credits.marketing"));
		words = words.Replace("Animation", Translation.Get("credits.animation"));
		words = words.Replace("Audio", Translation.Get("credits.audio"));
		words = words.Replace("2D Art & Concept", Translation.Get("credits.concept"));
		words = words.Replace("Music", Translation.Get("settings.music"));

		targetText.text = words;
	}
}
