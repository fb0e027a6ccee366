// Stand-in for the Unity engine: Input, Touch, TouchPhase and KeyCode (state set by Host; Down/Up from frame to frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Input
    {
        internal static readonly List<Touch> s_Touches = new List<Touch>();
        internal static Vector3 s_MousePosition;
        internal static bool s_Mouse0;
        static bool s_PrevMouse0;
        internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PrevKeys = new HashSet<KeyCode>();

        internal static void Reset()
        {
            s_Touches.Clear();
            s_MousePosition = Vector3.zero;
            s_Mouse0 = s_PrevMouse0 = false;
            s_Keys.Clear();
            s_PrevKeys.Clear();
        }

        // End of a frame: this frame's state becomes the previous one; ended touches go, the rest stay still.
        internal static void EndFrame()
        {
            s_PrevMouse0 = s_Mouse0;
            s_PrevKeys.Clear();
            s_PrevKeys.UnionWith(s_Keys);
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch t = s_Touches[i];
                t.phase = TouchPhase.Stationary;
                s_Touches[i] = t;
            }
        }

        public static int touchCount { get { return s_Touches.Count; } }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        /// <summary>
        /// Only button 0 is tracked, so any other button gives false here, while Unity also reports
        /// the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_Mouse0 && !s_PrevMouse0;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !s_Mouse0 && s_PrevMouse0;
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Keys.Contains(key) && !s_PrevKeys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !s_Keys.Contains(key) && s_PrevKeys.Contains(key);
        }
    }

    public partial struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Unity's Moved phase (value 1) is absent here, and EndFrame turns every touch that remains
    /// straight to Stationary.
    /// </summary>
    public enum TouchPhase
    {
        Began = 0,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    // Unity's values.
    public enum KeyCode
    {
        Escape = 27,
        RightArrow = 275,
        LeftArrow = 276,
        JoystickButton0 = 330,
        JoystickButton2 = 332,
        JoystickButton3 = 333,
        JoystickButton7 = 337,
    }
}
