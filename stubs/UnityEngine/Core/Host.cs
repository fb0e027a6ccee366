// Stand-in for the Unity engine: Host, the hooks through which the Player and tests play Unity's part (frames, scenes, prefabs, input, reset).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        static string s_TempFolder;   // made by Reset(); deleted by the next Reset

        // Lines written by stand-ins that "write to the log" (see WriteLog).
        public static readonly List<string> Log = new List<string>();

        public static bool EchoLog;

        // The data string of the Android launch intent (the link that opened the app), or null.
        public static string LaunchIntentData;

        // The last URL passed to Application.OpenURL.
        public static string LastOpenedUrl;

        // Other stand-ins clear their own state here; runs at the end of every Reset.
        public static event Action onReset;

        public static void Reset()
        {
            string old = s_TempFolder;
            string folder = NewTempFolder();
            Reset(folder);
            s_TempFolder = folder;
            if (old != null && Directory.Exists(old))
            {
                Directory.Delete(old, true);
            }
        }

        // Drops every object, registered scene and prefab, input, time, PlayerPrefs cache and posted action;
        // persistentDataPath and temporaryCachePath become <dataFolder>/persistent and <dataFolder>/cache.
        public static void Reset(string dataFolder)
        {
            Engine.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Screen.s_Width = 1080;
            Screen.s_Height = 1920;
            QualitySettings.shadowDistance = 150f;
            Log.Clear();
            LaunchIntentData = null;
            LastOpenedUrl = null;
            s_TempFolder = null;
            SetDataFolder(dataFolder);
            if (onReset != null)
            {
                onReset();
            }
        }

        static string NewTempFolder()
        {
            return Path.Combine(Path.GetTempPath(), "unity-host-" + Guid.NewGuid().ToString("N"));
        }

        static void SetDataFolder(string dataFolder)
        {
            Application.s_PersistentDataPath = Path.Combine(dataFolder, "persistent");
            Application.s_TemporaryCachePath = Path.Combine(dataFolder, "cache");
            Directory.CreateDirectory(Application.s_PersistentDataPath);
            Directory.CreateDirectory(Application.s_TemporaryCachePath);
        }

        // Before any Reset the data paths point at a fresh temp folder.
        internal static void EnsureDataFolder()
        {
            if (Application.s_PersistentDataPath == null)
            {
                s_TempFolder = NewTempFolder();
                SetDataFolder(s_TempFolder);
            }
        }

        // SceneManager.LoadScene(buildIndex or name) destroys the old scene's objects (but DontDestroyOnLoad
        // ones), calls build(), then sends Awake/OnEnable to the objects build() made.
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            Engine.scenes.RemoveAll(s => s.buildIndex == buildIndex || s.name == name);
            Engine.scenes.Add(new Engine.SceneEntry { buildIndex = buildIndex, name = name, build = build });
        }

        // build() runs at the first Resources.Load/LoadAll of the path; what it makes is an asset.
        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build)
        {
            Engine.prefabBuilders[resourcesPath] = build;
        }

        // One frame: deltaTime = dt * timeScale, unscaledDeltaTime = dt.
        public static void Step(float dt = 1f / 60f)
        {
            Engine.Step(dt);
        }

        // Frames of 1/60 s for the given time.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60f - 0.001f);
            for (int i = 0; i < frames; i++)
            {
                Engine.Step(1f / 60f);
            }
        }

        // Thread-safe: the action runs on the main thread during the next Step.
        public static void Post(Action action)
        {
            Engine.posted.Enqueue(action);
        }

        // The touches of the coming frame; after a frame, Ended/Canceled ones go and the rest turn Stationary.
        public static void SetTouches(params Touch[] touches)
        {
            Input.s_Touches.Clear();
            Input.s_Touches.AddRange(touches);
        }

        public static void SetMouse(Vector3 pos, bool button0)
        {
            Input.s_MousePosition = pos;
            Input.s_Mouse0 = button0;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                Input.s_Keys.Add(key);
            }
            else
            {
                Input.s_Keys.Remove(key);
            }
        }

        // Adds a line to Log (and prints it when EchoLog is set).
        public static void WriteLog(string line)
        {
            Log.Add(line);
            if (EchoLog)
            {
                Console.WriteLine(line);
            }
        }

        // Every live scene object (inactive ones too, assets not), in creation order.
        public static List<GameObject> ActiveObjects()
        {
            return Engine.sceneObjects.FindAll(g => !g.m_Destroyed);
        }

        // A live scene object by its full path from a root object ("Root/Child/..."), inactive ones too.
        public static GameObject FindByPath(string path)
        {
            string[] parts = path.TrimStart('/').Split(new char[] { '/' }, 2);
            foreach (GameObject go in Engine.sceneObjects)
            {
                if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.m_Name != parts[0])
                {
                    continue;
                }
                if (parts.Length == 1)
                {
                    return go;
                }
                Transform t = go.m_Transform.Find(parts[1]);
                if (t != null)
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
