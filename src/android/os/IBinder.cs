using UnityEngine;

namespace android.os
{
    /// <summary>
    /// Wraps the Java binder a bound service hands back.
    /// </summary>
    public class IBinder
    {
        public readonly AndroidJavaObject jo;

        public IBinder(AndroidJavaObject obj)
        {
            jo = obj;
        }
    }
}
