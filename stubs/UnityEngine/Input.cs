// Stand-in of the Unity engine (UnityEngine): input (touches, keys, mouse, accelerometer, gyroscope), fed by the host program or a test.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode { None = 0, Backspace = 8, Escape = 27, Space = 32, P = 112, R = 114 }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, TouchPhase phase) { this.fingerId = fingerId; this.position = position; this.phase = phase; }

        public int fingerId { get; private set; }
        public Vector2 position { get; private set; }
        public TouchPhase phase { get; private set; }
    }

    public class Gyroscope
    {
        internal Gyroscope() { }
        public Quaternion attitude { get; set; } = Quaternion.identity;
    }

    // The host sets the state before a frame (SetTouches, SetKey, SetMouseButton, mousePosition, acceleration);
    // the frame loop calls EndFrame after each frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly bool[] mouse = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static Touch[] current = new Touch[0];
        static readonly Gyroscope gyroscope = new Gyroscope();

        public static Vector3 acceleration { get; set; }
        public static Vector3 mousePosition { get; set; }
        public static bool isGyroAvailable { get; set; }
        public static Gyroscope gyro { get { return gyroscope; } }

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }

        // The touches of this frame (replacing the previous ones).
        public static void SetTouches(params Touch[] t) { current = t == null ? new Touch[0] : (Touch[])t.Clone(); }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) { if (keys.Add(key)) keysDown.Add(key); }
            else if (keys.Remove(key)) keysUp.Add(key);
        }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && mouseUp[button]; }

        public static void SetMouseButton(int button, bool down)
        {
            if (down && !mouse[button]) { mouse[button] = true; mouseDown[button] = true; }
            else if (!down && mouse[button]) { mouse[button] = false; mouseUp[button] = true; }
        }

        // Clears every input: keys, buttons, touches, positions, acceleration.
        public static void Reset()
        {
            keys.Clear(); keysDown.Clear(); keysUp.Clear();
            for (int i = 0; i < 3; i++) mouse[i] = mouseDown[i] = mouseUp[i] = false;
            current = new Touch[0];
            acceleration = Vector3.zero; mousePosition = Vector3.zero;
        }

        // After each frame: a key or button that went down (up) this frame is now just held (released);
        // touches that Began or Moved become Stationary, Ended and Canceled ones are gone.
        internal static void EndFrame()
        {
            keysDown.Clear(); keysUp.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
            var next = new List<Touch>();
            foreach (var t in current)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                next.Add(new Touch(t.fingerId, t.position, TouchPhase.Stationary));
            }
            current = next.ToArray();
        }
    }
}
