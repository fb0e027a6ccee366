/*
 * Reads a wrapped Java Bundle through Unity's Java bridge; each method passes its key unchanged to
 * the Java method of the same name.
 */
using UnityEngine;

namespace android.os
{
    /// <summary>
    /// Wraps an Android Bundle's Java object.
    /// </summary>
    public class Bundle
    {
        AndroidJavaObject jo;

        public Bundle(AndroidJavaObject obj)
        {
            jo = obj;
        }

        public bool containsKey(string key)
        {
            return jo.Call<bool>("containsKey", key);
        }

        public float getFloat(string key)
        {
            return jo.Call<float>("getFloat", key);
        }
    }
}
