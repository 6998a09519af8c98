// Stand-in for the Unity engine API: Input (state that a caller sets; no devices are read) and the OnGUI Event.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3];
        static readonly int[] buttonUpFrame = { -1, -1, -1 };

        public static Vector3 mousePosition { get; set; }
        public static bool mousePresent { get; set; } = true;
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetKey(KeyCode key) => keysDown.Contains(key);

        // A key press: held down until its OnGUI events (KeyDown with the character, then KeyUp)
        // have been sent in the next frame.
        public static void PressKey(KeyCode key, char character)
        {
            keysDown.Add(key);
            keysPressed.Add(key);
            FrameLoop.PostEvent(new Event { type = EventType.KeyDown, keyCode = key, character = character });
            FrameLoop.PostEvent(new Event { type = EventType.KeyUp, keyCode = key });
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
                keysDown.Add(key);
            else
                keysDown.Remove(key);
        }

        internal static void ReleasePressedKeys()
        {
            keysDown.ExceptWith(keysPressed);
            keysPressed.Clear();
        }

        public static bool GetMouseButtonUp(int button) => buttonUpFrame[button] == Time.frameCount;

        // Presses or releases a mouse button; GetMouseButtonUp reports a release during the next frame.
        public static void SetMouseButton(int button, bool down)
        {
            if (buttons[button] == down)
                return;
            buttons[button] = down;
            if (!down)
                buttonUpFrame[button] = Time.frameCount + 1;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        LeftControl = 306,
        LeftCommand = 310
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7,
        Layout = 8
    }

    // An OnGUI event; Input.PressKey queues them for the next OnGUI pass.
    public class Event
    {
        public static Event current { get; internal set; }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
    }
}
