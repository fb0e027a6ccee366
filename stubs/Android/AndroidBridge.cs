// Stands in for the Android side of Unity's Android bridge: the host-facing state and the Java class names the bridge knows.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class AndroidBridge
    {
        // A service the phone has installed, found by PackageManager.queryIntentServices and bound by bindService.
        public class Service
        {
            public string action;
            public string packageName;
            public object binder;
        }

        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>
        {
            { "com.unity3d.player.UnityPlayer", typeof(UnityPlayer) },
            { "android.content.Intent", typeof(Intent) },
            { "android.widget.Toast", typeof(Toast) },
        };

        static string intentData;

        // The activity's intent: made from Host.LaunchIntentData, and made again whenever that changes.
        static Intent currentIntent;

        // The text of the last toast shown.
        public static string lastToast { get; private set; }

        // Intents passed to startActivity, oldest first.
        public static readonly List<Intent> startedIntents = new List<Intent>();

        // Services the phone has (none unless registered) and the connections bound to them.
        public static readonly List<Service> services = new List<Service>();
        public static readonly List<AndroidJavaProxy> boundConnections = new List<AndroidJavaProxy>();

        static AndroidBridge()
        {
            Host.onReset += Clear;
        }

        public static void RegisterService(string action, string packageName)
        {
            services.Add(new Service { action = action, packageName = packageName, binder = new object() });
        }

        public static void Clear()
        {
            intentData = null;
            currentIntent = null;
            lastToast = null;
            startedIntents.Clear();
            services.Clear();
            boundConnections.Clear();
        }

        internal static Type FindClass(string className)
        {
            Type type;
            if (!classes.TryGetValue(className, out type))
            {
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            }
            return type;
        }

        internal static Intent GetIntent()
        {
            if (currentIntent == null || intentData != Host.LaunchIntentData)
            {
                intentData = Host.LaunchIntentData;
                currentIntent = new Intent(string.IsNullOrEmpty(intentData) ? "android.intent.action.MAIN" : "android.intent.action.VIEW");
                currentIntent.data = intentData;
            }
            return currentIntent;
        }

        internal static void ShowToast(string text)
        {
            lastToast = text;
        }

        internal static List<object> FindServices(Intent intent)
        {
            List<object> found = new List<object>();
            foreach (Service service in services)
            {
                if (service.action == intent.action && (intent.package == null || intent.package == service.packageName))
                {
                    found.Add(service);
                }
            }
            return found;
        }
    }
}
