// Stand-in for UnityEngine.Input: the state of one finger (as a touch), held keys and the accelerometer,
// set by the host from typed commands. Began, Ended and a key's going down last one frame, as on a device.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27, Space = 32 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static bool touching;
        static bool touchVisible;
        static Touch touch;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 acceleration { get; set; }
        public static int touchCount { get { return touchVisible ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !touchVisible) throw new System.ArgumentException("Index out of bounds.");
            return touch;
        }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>The host: a finger goes down at, or moves to, a screen point.</summary>
        public static void SetTouch(Vector2 position)
        {
            if (!touching)
            {
                touch = new Touch { position = position, phase = TouchPhase.Began };
            }
            else
            {
                touch.deltaPosition = position - touch.position;
                touch.position = position;
                touch.phase = touch.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
            }
            touch.deltaTime = Time.deltaTime;
            touching = touchVisible = true;
        }

        /// <summary>The host: the finger is lifted; the touch shows as Ended for one frame.</summary>
        public static void ReleaseTouch()
        {
            if (!touching) return;
            touching = false;
            touch.deltaPosition = Vector2.zero;
            touch.phase = TouchPhase.Ended;
        }

        /// <summary>The host: a key is held down or let go.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held && keys.Add(key)) keysDown.Add(key);
            if (!held) keys.Remove(key);
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            if (!touching) touchVisible = false;
            else if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
            {
                touch.phase = TouchPhase.Stationary;
                touch.deltaPosition = Vector2.zero;
            }
        }

        internal static void ResetAll()
        {
            touching = touchVisible = false;
            keys.Clear();
            keysDown.Clear();
        }
    }
}
