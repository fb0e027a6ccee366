using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks a yes-or-no question with the popup dialog under the given transform, whose own buttons
/// (Dialog/Confirm and Dialog/Dismiss) give its result.
/// </summary>
public class YesNoDialog
{
    protected PopupDialog popupDialog;

    private Text text;
    private Text yesText;
    private Text noText;

    public YesNoDialog(Transform xForm)
    {
        popupDialog = xForm.GetComponent<PopupDialog>();
        text = xForm.Find("Dialog/Text").GetComponent<Text>();
        yesText = xForm.Find("Dialog/Confirm/Text").GetComponent<Text>();
        noText = xForm.Find("Dialog/Dismiss/Text").GetComponent<Text>();
    }

    public void Activate(string offerText, string yesText, string noText, Action onYes, Action onNo)
    {
        text.text = offerText;
        this.yesText.text = yesText;
        this.noText.text = noText;

        popupDialog.Show(result =>
        {
            if (result != (int)PopupDialog.DialogResult.Negative)
            {
                onYes();
            }
            else
            {
                onNo();
            }
        });
    }
}
