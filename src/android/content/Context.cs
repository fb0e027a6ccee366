using UnityEngine;

namespace android.content
{
    /// <summary>
    /// Wraps an Android context's Java object.
    /// </summary>
    public class Context
    {
        protected AndroidJavaObject jo;

        public Context(AndroidJavaObject obj)
        {
            jo = obj;
        }

        /// <summary>
        /// Absolute path of the app's cache folder.
        /// </summary>
        public string getCacheDir()
        {
            using (AndroidJavaObject dir = jo.Call<AndroidJavaObject>("getCacheDir"))
            {
                return dir.Call<string>("getAbsolutePath");
            }
        }
    }
}
