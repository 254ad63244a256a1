// Stand-in for Unity's UnityEngine.Input, written for this project: one pointer (mouse or single touch)
// and the back key, driven by the host (Host.PointerDown/PointerMove/PointerUp/PressBack). Each queued
// pointer event takes effect at the start of its own frame, so a down and an up are never in one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private enum EventKind { Down, Move, Up }

        private struct PointerEvent
        {
            public EventKind kind;
            public Vector3 position;
        }

        private static readonly Queue<PointerEvent> s_Events = new Queue<PointerEvent>();
        private static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        private static Vector3 s_MousePosition;
        private static bool s_Pressed;
        private static bool s_DownThisFrame;
        private static bool s_UpThisFrame;

        /// <summary>The pointer position in screen pixels (z = 0).</summary>
        public static Vector3 mousePosition { get { return s_MousePosition; } }

        /// <summary>True during the frame the pointer went down (button 0 only).</summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_DownThisFrame; }

        /// <summary>True during the frame the pointer went up (button 0 only).</summary>
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_UpThisFrame; }

        /// <summary>1 while the pointer is pressed, else 0.</summary>
        public static int touchCount { get { return s_Pressed ? 1 : 0; } }

        /// <summary>True during the frame the key went down.</summary>
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

        // ---------------------------------------------------------------- host side

        internal static void QueueDown(float x, float y) { Queue(EventKind.Down, x, y); }

        internal static void QueueMove(float x, float y) { Queue(EventKind.Move, x, y); }

        internal static void QueueUp() { Queue(EventKind.Up, float.NaN, float.NaN); }

        internal static void QueueKey(KeyCode key) { s_PendingKeys.Add(key); }

        private static void Queue(EventKind kind, float x, float y)
        {
            s_Events.Enqueue(new PointerEvent { kind = kind, position = new Vector3(x, y, 0f) });
        }

        /// <summary>Frame start: the next queued pointer event and the pressed keys take effect.</summary>
        internal static void BeginFrame()
        {
            s_DownThisFrame = false;
            s_UpThisFrame = false;
            s_KeysDown.Clear();
            foreach (KeyCode k in s_PendingKeys)
                s_KeysDown.Add(k);
            s_PendingKeys.Clear();

            if (s_Events.Count == 0)
                return;
            PointerEvent e = s_Events.Dequeue();
            switch (e.kind)
            {
                case EventKind.Down:
                    s_MousePosition = e.position;
                    if (!s_Pressed)
                    {
                        s_Pressed = true;
                        s_DownThisFrame = true;
                    }
                    break;
                case EventKind.Move:
                    s_MousePosition = e.position;
                    break;
                case EventKind.Up:
                    if (s_Pressed)
                    {
                        s_Pressed = false;
                        s_UpThisFrame = true;
                    }
                    break;
            }
        }

        internal static void ResetForHost()
        {
            s_Events.Clear();
            s_PendingKeys.Clear();
            s_KeysDown.Clear();
            s_MousePosition = new Vector3(0f, 0f, 0f);
            s_Pressed = false;
            s_DownThisFrame = false;
            s_UpThisFrame = false;
        }
    }
}
