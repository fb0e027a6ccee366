// Stands in for the Java classes the scripts reach through Unity's Android bridge (method names as in Java).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class AndroidBridge
    {
        // com.unity3d.player.UnityPlayer
        public class UnityPlayer
        {
            static readonly Activity activity = new Activity();

            public static Activity currentActivity { get { return activity; } }
        }

        // android.app.Activity: the one current activity; its state lives in AndroidBridge.
        public class Activity
        {
            public Intent getIntent()
            {
                return GetIntent();
            }

            // The scripts run on the UI thread here, so the runnable runs at once.
            public void runOnUiThread(AndroidJavaRunnable runnable)
            {
                runnable();
            }

            /// <summary>
            /// Only records the intent in startedIntents; no activity starts, unlike Android.
            /// </summary>
            public void startActivity(Intent intent)
            {
                startedIntents.Add(intent);
            }

            public File getCacheDir()
            {
                return new File(Application.temporaryCachePath);
            }

            public File getFilesDir()
            {
                return new File(Application.persistentDataPath);
            }

            public PackageManager getPackageManager()
            {
                return new PackageManager();
            }

            // Binds when a registered service answers the intent; the connection hears of it on the next frame.
            public bool bindService(Intent service, AndroidJavaProxy conn, int flags)
            {
                List<object> found = FindServices(service);
                if (found.Count == 0)
                {
                    return false;
                }
                Service bound = (Service)found[0];
                boundConnections.Add(conn);
                // The first argument handed to onServiceConnected is the stub's Service record,
                // where Android passes a ComponentName, and the flags argument is ignored.
                Host.Post(() => conn.Invoke("onServiceConnected", new object[] { bound, bound.binder }));
                return true;
            }

            // As in Android, unbinding a connection that is not bound throws.
            public void unbindService(AndroidJavaProxy conn)
            {
                if (!boundConnections.Remove(conn))
                {
                    throw new AndroidJavaException("java.lang.IllegalArgumentException: Service not registered");
                }
            }
        }

        // android.content.Intent
        public class Intent
        {
            public string action;
            public string data;
            public string package;
            public readonly List<string> categories = new List<string>();
            public Bundle extras;

            public Intent(string action)
            {
                this.action = action;
            }

            public string getDataString()
            {
                return data;
            }

            public Intent addCategory(string category)
            {
                categories.Add(category);
                return this;
            }

            public Intent setPackage(string packageName)
            {
                package = packageName;
                return this;
            }

            public Intent putExtra(string name, string value) { return Put(name, value); }
            public Intent putExtra(string name, float value) { return Put(name, value); }

            Intent Put(string name, object value)
            {
                if (extras == null)
                {
                    extras = new Bundle();
                }
                extras.values[name] = value;
                return this;
            }

            // A copy, as in Android; null when the intent has no extras.
            public Bundle getExtras()
            {
                if (extras == null)
                {
                    return null;
                }
                Bundle copy = new Bundle();
                foreach (KeyValuePair<string, object> pair in extras.values)
                {
                    copy.values[pair.Key] = pair.Value;
                }
                return copy;
            }
        }

        // android.os.Bundle
        public class Bundle
        {
            public readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public bool containsKey(string key)
            {
                return values.ContainsKey(key);
            }

            // 0 when the key is missing or holds another type, as in Android.
            public float getFloat(string key)
            {
                object value;
                if (values.TryGetValue(key, out value) && value is float)
                {
                    return (float)value;
                }
                return 0f;
            }
        }

        // android.widget.Toast
        public class Toast
        {
            string text;

            /// <summary>
            /// The context and duration are ignored, and show only records the text in lastToast;
            /// no toast appears, as it would on Android.
            /// </summary>
            public static Toast makeText(object context, string text, int duration)
            {
                Toast toast = new Toast();
                toast.text = text;
                return toast;
            }

            public void show()
            {
                ShowToast(text);
            }
        }

        // android.content.pm.PackageManager
        public class PackageManager
        {
            /// <summary>
            /// The flags are ignored, and the list holds the stub's Service records rather than
            /// Android's ResolveInfo entries, offering only isEmpty.
            /// </summary>
            public JavaList queryIntentServices(Intent intent, int flags)
            {
                return new JavaList(FindServices(intent));
            }
        }

        // java.io.File
        public class File
        {
            readonly string path;

            public File(string path)
            {
                this.path = path;
            }

            public string getAbsolutePath()
            {
                return System.IO.Path.GetFullPath(path);
            }
        }

        // java.util.List
        public class JavaList
        {
            readonly List<object> items;

            public JavaList(List<object> items)
            {
                this.items = items;
            }

            public bool isEmpty()
            {
                return items.Count == 0;
            }
        }
    }
}
