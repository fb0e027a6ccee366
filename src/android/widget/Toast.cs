/*
 * Shows an Android toast from Unity by posting makeText and show to the activity's UI thread.
 */
using UnityEngine;

namespace android.widget
{
    public class Toast
    {
        public const int LENGTH_SHORT = 0;
        public const int LENGTH_LONG = 1;
        const string CLASS_NAME = "android.widget.Toast";
        /// <summary>
        /// Loaded once on first use and kept for the rest of the process.
        /// </summary>
        static AndroidJavaClass clazz;

        public static AndroidJavaClass getClass()
        {
            if (clazz == null)
            {
                clazz = new AndroidJavaClass(CLASS_NAME);
            }
            return clazz;
        }

        public static void showText(string text, int duration = LENGTH_SHORT)
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                // The lambda captures text, duration and the activity, and runs later on the UI
                // thread, where Android requires toasts to be created.
                currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    AndroidJavaObject toast = getClass().CallStatic<AndroidJavaObject>("makeText", currentActivity, text, duration);
                    toast.Call("show");
                }));
            }
        }
    }
}
