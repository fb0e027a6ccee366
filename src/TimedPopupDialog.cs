/*
 * A popup that counts down in unscaled time and dismisses itself when the countdown ends, while
 * Confirm and Dismiss close it with a positive or negative result. SetTimeout arms the countdown,
 * and a timeout of zero leaves it inert.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimedPopupDialog : PopupDialog
{
    public Image timerImage;
    public Text timerText;

    private float timer;
    private float timerMax;

    internal void SetTimeout(float timeout)
    {
        // timerMax keeps the starting value so the fill fraction can be computed later.
        timer = timerMax = timeout;
    }

    private void Awake()
    {
        base.Awake();

        Transform root = transform;

        Button button = root.Find("Dialog/Confirm").GetComponent<Button>();
        button.onClick.AddListener(() => DismissWithResult(DialogResult.Positive));

        button = root.Find("Dialog/Dismiss").GetComponent<Button>();
        button.onClick.AddListener(() => DismissWithResult(DialogResult.Negative));
    }

    private void Update()
    {
        base.Update();

        if (timer > 0)
        {
            // Unscaled delta keeps the countdown running even when the game's time scale is slowed
            // or set to zero.
            timer -= Time.unscaledDeltaTime;
            if (timer <= 0)
            {
                Dismiss();
            }
            else
            {
                // With a timeout of 4 and timer at 2.3, the fill is 0.575 and the text reads "3".
                // At 0.4 the text reads "1", so "0" is never shown.
                if (timerImage != null)
                    timerImage.fillAmount = timer / timerMax;
                if (timerText != null)
                    timerText.text = ((int)(timer + 1)).ToString();
            }
        }
    }
}
