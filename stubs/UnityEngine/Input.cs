// Stand-in for the Unity engine (Input: touches and mouse set by the host) — not the engine; see README.md.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Set by Host.SetTouches / Host.SetMouse; mouse button changes count from the next frame.</summary>
    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static Vector3 mousePositionValue;
        internal static bool mouseHeld, mouseNow, mouseBefore;

        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 mousePosition { get { return mousePositionValue; } }

        /// <summary>Only the left button (0) exists.</summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseNow; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseNow && !mouseBefore; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseNow && mouseBefore; }

        internal static void NextFrame()
        {
            mouseBefore = mouseNow;
            mouseNow = mouseHeld;
        }

        internal static void Reset()
        {
            touches = new Touch[0];
            mousePositionValue = Vector3.zero;
            mouseHeld = mouseNow = mouseBefore = false;
        }
    }
}
