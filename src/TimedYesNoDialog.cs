/*
 * A yes/no dialog that arms its popup's countdown before running the normal activation. A timeout
 * of zero disables the countdown.
 */
using System;
using UnityEngine;

public class TimedYesNoDialog : YesNoDialog
{
    public TimedYesNoDialog(Transform xForm) : base(xForm)
    {

    }

    public void Activate(string offerText, string yesText, string noText, Action onYes, Action onNo, float timeout = 0)
    {
        (popupDialog as TimedPopupDialog).SetTimeout(timeout);
        base.Activate(offerText, yesText, noText, onYes, onNo);
    }
}
