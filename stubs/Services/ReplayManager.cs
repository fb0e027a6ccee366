// Stands in for the phone's screen recorder (ReplayKit): there is nothing to record, so its UI
// closes at once.
using System;
using UnityEngine;

public static class ReplayManager
{
    public static void ShowUI(RectTransform anchor, Action onClosed)
    {
        onClosed();
    }
}
