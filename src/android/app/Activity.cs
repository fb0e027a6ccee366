/*
 * Wraps the current Unity Android activity, caching the wrapper on first access, and forwards
 * getIntent and runOnUiThread to the Java object.
 */
using System;
using UnityEngine;

namespace android.app
{
    public class Activity : android.content.Context
    {
        static Activity _current = null;

        public Activity(AndroidJavaObject obj) : base(obj)
        {
        }

        public static Activity current
        {
            get
            {
                // Built once per process; later calls return the same wrapper.
                if (_current == null)
                {
                    using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                        _current = new Activity(activity);
                    }
                }
                return _current;
            }
        }

        /// <summary>
        /// The Action is wrapped in an AndroidJavaRunnable, so it runs on Android's UI thread
        /// rather than Unity's.
        /// </summary>
        public void runOnUiThread(Action runnable)
        {
            jo.Call("runOnUiThread", new AndroidJavaRunnable(runnable));
        }

        public AndroidJavaObject getIntent()
        {
            return jo.Call<AndroidJavaObject>("getIntent");
        }
    }
}
