using System;
using UnityEngine;

/// <summary>
/// A dialog that is shown with a result callback and hides itself when dismissed. Derived dialogs
/// wire their own buttons to DismissWithResult.
/// </summary>
public class PopupDialog : MonoBehaviour
{
    public enum DialogResult
    {
        Negative = 0,
        Positive = 1
    }

    private Action<int> onResult;

    protected virtual void Awake()
    {
    }

    protected virtual void Update()
    {
        // The back key closes the dialog as a refusal.
        if (Gamepad.GetButtonDown(Gamepad.Button.BACK))
        {
            Dismiss();
        }
    }

    public void Show(Action<int> onResult)
    {
        this.onResult = onResult;
        gameObject.SetActive(true);
    }

    protected void DismissWithResult(DialogResult result)
    {
        gameObject.SetActive(false);

        // Cleared before the call so a callback that shows the dialog again keeps its new callback.
        Action<int> callback = onResult;
        onResult = null;
        if (callback != null)
        {
            callback((int)result);
        }
    }

    protected void Dismiss()
    {
        DismissWithResult(DialogResult.Negative);
    }
}
