/*
 * Runs the crash screen's end and screenshot buttons and, with a gamepad, drives the slow and fast
 * time buttons from the action button. OnEnable re-enables both buttons and focuses End, since
 * OnEndClicked disables them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CrashScreen : MonoBehaviour 
{
	Button endButton;
	Button screenshotButton;

	void Awake()
	{
		endButton = transform.Find("EndButton").GetComponent<Button>();
		endButton.onClick.AddListener (OnEndClicked);

		screenshotButton = transform.Find ("Screenshot").GetComponent<Button>();
		screenshotButton.onClick.AddListener(delegate{ GameManager.instance.ScreenshotMode(); AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select); });
	}

	void OnEnable()
	{
		EnableInteraction (true);
		Gamepad.SetFirstButtonForNavigation(endButton);
	}

	void EnableInteraction(bool enable)
	{
		endButton.interactable = enable;
		screenshotButton.interactable = enable;
	}

	void OnEndClicked()
	{
		EnableInteraction(false);
		HUDManager.instance.GoToEndScreen ();
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
	}

	void Update()
	{
		// The screenshot key works only while a camera manager exists.
		if (Gamepad.GetButtonDown (Gamepad.Button.SCREENSHOT) && CameraManager.instance != null) {
			GameManager.instance.ScreenshotMode();
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		}

		// Working around an odd lockup situation where both fast and slow speed buttons are active.
		if ( Gamepad.UsingGamepad() && EventSystem.current.currentSelectedGameObject != null ) {
			// When a time button is selected, action press and release map onto that button's own
			// speed.
			TimeControlButton TCB = EventSystem.current.currentSelectedGameObject.GetComponent<TimeControlButton>();
			if (TCB != null) {
				if ( Gamepad.GetButtonDown(Gamepad.Button.ACTION) ) {
					if (TCB.direction == TimeControlButton.Direction.Slow) {
						TimeScaleController.instance.SlowButtonDown();
					}
					if (TCB.direction == TimeControlButton.Direction.Fast) {
						TimeScaleController.instance.FastButtonDown();
					}
				}
				if ( Gamepad.GetButtonUp(Gamepad.Button.ACTION) ) {
					if (TCB.direction == TimeControlButton.Direction.Slow) {
						TimeScaleController.instance.SlowButtonUp();
					}
					if (TCB.direction == TimeControlButton.Direction.Fast) {
						TimeScaleController.instance.FastButtonUp();
					}
				}
				// Each frame the opposite speed is released, so only the selected direction can
				// stay held.
				if (TCB.direction == TimeControlButton.Direction.Slow) {
					TimeScaleController.instance.FastButtonUp();
				}
				if (TCB.direction == TimeControlButton.Direction.Fast) {
					TimeScaleController.instance.SlowButtonUp();
				}
			} else {
				// With focus on anything else, both speeds are released.
				TimeScaleController.instance.SlowButtonUp();
				TimeScaleController.instance.FastButtonUp();
			}
		}
	}
}
