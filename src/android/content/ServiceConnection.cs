/*
 * Implements Android's ServiceConnection interface as a Java proxy. It raises onConnected with a
 * wrapped binder and onDisconnected when Android calls back. Bind passes this proxy to bindService
 * and records the result in bound, which Unbind checks before calling unbindService.
 */
using System;
using UnityEngine;

namespace android.content
{
    public class ServiceConnection : AndroidJavaProxy
    {
        const int BIND_AUTO_CREATE = 1;
        bool bound;
        /// <summary>
        /// Static, so all instances share it; equals relies on it being set during its own nested
        /// hashCode call.
        /// </summary>
        static bool thatWasMe;

        public event Action onDisconnected;
        public event Action<android.os.IBinder> onConnected;

        public ServiceConnection() : base("android.content.ServiceConnection")
        {
        }

        void onServiceDisconnected(AndroidJavaObject name)
        {
            if (onDisconnected != null)
            {
                onDisconnected();
            }
        }

        void onServiceConnected(AndroidJavaObject name, AndroidJavaObject binder)
        {
            if (onConnected != null)
            {
                onConnected(new android.os.IBinder(binder));
            }
        }

        string toString()
        {
            return ToString();
        }

        /// <summary>
        /// Besides returning the C# hash, this records that this proxy was the object whose
        /// hashCode equals just invoked.
        /// </summary>
        int hashCode()
        {
            thatWasMe = true;
            return GetHashCode();
        }

        bool equals(AndroidJavaObject o)
        {
            // the other object calls back into hashCode only if it is this proxy
            thatWasMe = false;
            o.Call<int>("hashCode");
            return thatWasMe;
        }

        /// <summary>
        /// Returns false without binding when the package manager finds no service answering the
        /// intent in that package; otherwise it returns bindService's own result.
        /// </summary>
        public bool Bind(AndroidJavaObject activity, string intentName, string intentPackageName)
        {
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", intentName);
            intent.Call<AndroidJavaObject>("setPackage", intentPackageName).Dispose();
            AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject services = packageManager.Call<AndroidJavaObject>("queryIntentServices", intent, 0);
            packageManager.Dispose();
            if (services.Call<bool>("isEmpty"))
            {
                services.Dispose();
                intent.Dispose();
                return false;
            }
            services.Dispose();
            // BIND_AUTO_CREATE makes Android create the service if it is not already running.
            bound = activity.Call<bool>("bindService", intent, this, BIND_AUTO_CREATE);
            intent.Dispose();
            return bound;
        }

        public bool Bind(AndroidJavaObject activity, AndroidJavaObject serviceIntent, int flags)
        {
            bound = activity.Call<bool>("bindService", serviceIntent, this, flags);
            return bound;
        }

        public void Unbind(AndroidJavaObject activity)
        {
            // Calling Unbind twice, or before a successful Bind, does nothing.
            if (!bound)
            {
                return;
            }
            activity.Call("unbindService", this);
            bound = false;
        }
    }
}
