// Stand-in for the Unity engine: SceneManager and Scene (scenes are built by the host's registered builders, at once).
using System;

namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        readonly int m_BuildIndex;
        readonly string m_Name;

        internal Scene(int buildIndex, string name)
        {
            m_BuildIndex = buildIndex;
            m_Name = name;
        }

        public string name { get { return m_Name; } }

        public int buildIndex { get { return m_BuildIndex; } }
    }

    public partial class SceneManager
    {
        internal static Scene s_Active = new Scene(-1, null);

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.SceneEntry entry = Engine.scenes.Find(s => s.buildIndex == sceneBuildIndex);
            if (entry == null)
            {
                throw new ArgumentException("Scene with build index " + sceneBuildIndex + " is not registered (Host.RegisterScene).");
            }
            // In both overloads the scene is built before this call returns; Unity's LoadScene
            // completes in the next frame.
            Engine.LoadScene(entry);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.SceneEntry entry = Engine.scenes.Find(s => s.name == sceneName);
            if (entry == null)
            {
                throw new ArgumentException("Scene '" + sceneName + "' is not registered (Host.RegisterScene).");
            }
            Engine.LoadScene(entry);
        }
    }
}
