// Stand-in for the Unity engine: Application, Screen, SystemInfo and QualitySettings (values the host sets).
namespace UnityEngine
{
    public partial class Application
    {
        internal static string s_PersistentDataPath;
        internal static string s_TemporaryCachePath;

        public static string persistentDataPath
        {
            get
            {
                Host.EnsureDataFolder();
                return s_PersistentDataPath;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                Host.EnsureDataFolder();
                return s_TemporaryCachePath;
            }
        }

        // Nothing is opened: the URL is kept in Host.LastOpenedUrl.
        public static void OpenURL(string url)
        {
            Host.LastOpenedUrl = url;
        }
    }

    public partial class Screen
    {
        internal static int s_Width = 1080;
        internal static int s_Height = 1920;

        public static int width { get { return s_Width; } }

        public static int height { get { return s_Height; } }
    }

    public partial class SystemInfo
    {
        /// <summary>
        /// A fixed 2048 in this stub, whereas Unity reports the device's actual system memory in
        /// megabytes.
        /// </summary>
        public static int systemMemorySize { get { return 2048; } }
    }

    public partial class QualitySettings : Object
    {
        public static float shadowDistance { get; set; } = 150f;
    }
}
