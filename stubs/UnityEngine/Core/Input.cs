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
        internal static readonly HashSet<string> s_Buttons = new HashSet<string>();
        static readonly HashSet<string> s_PrevButtons = new HashSet<string>();

        internal static void Reset()
        {
            s_Touches.Clear();
            s_MousePosition = Vector3.zero;
            s_Mouse0 = s_PrevMouse0 = false;
            s_Keys.Clear();
            s_PrevKeys.Clear();
            s_Buttons.Clear();
            s_PrevButtons.Clear();
        }

        // End of a frame: this frame's state becomes the previous one; ended touches go, the rest stay still.
        internal static void EndFrame()
        {
            s_PrevMouse0 = s_Mouse0;
            s_PrevKeys.Clear();
            s_PrevKeys.UnionWith(s_Keys);
            s_PrevButtons.Clear();
            s_PrevButtons.UnionWith(s_Buttons);
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch t = s_Touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                s_Touches[i] = t;
            }
        }

        public static int touchCount { get { return s_Touches.Count; } }

        public static Touch[] touches { get { return s_Touches.ToArray(); } }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_Mouse0;
        }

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

        public static bool GetButton(string buttonName)
        {
            return s_Buttons.Contains(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return s_Buttons.Contains(buttonName) && !s_PrevButtons.Contains(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return !s_Buttons.Contains(buttonName) && s_PrevButtons.Contains(buttonName);
        }
    }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    // Unity's values.
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
        JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339,
        JoystickButton10 = 340, JoystickButton11 = 341, JoystickButton12 = 342, JoystickButton13 = 343, JoystickButton14 = 344,
        JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347, JoystickButton18 = 348, JoystickButton19 = 349,
    }
}
