// Stand-in for Unity's engine (Input, Touch, TouchPhase, KeyCode), written for this project: fed by the host.
// The host's touch/drag/release move finger 0, which the game also sees as mouse button 0 (as on a phone);
// host key presses make GetKeyDown true for one frame, GetKey while held, GetKeyUp on the frame of release.
// Each host event is applied at the start of the next frame, one event per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    /// <summary>
    /// Only direct touches exist in this stub. Unity's TouchType also has indirect and stylus
    /// kinds.
    /// </summary>
    public enum TouchType
    {
        Direct = 0,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
    }

    public static class Input
    {
        private enum HostKind
        {
            Touch,
            Drag,
            Release,
            KeyDown,
            KeyUp,
        }

        private struct HostEvent
        {
            public HostKind Kind;
            public float X;
            public float Y;
            public KeyCode Key;
        }

        private static readonly Queue<HostEvent> pending = new Queue<HostEvent>();
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static bool touching;
        private static Touch touch;
        private static bool mouseDown;
        private static bool mouseUp;
        private static Vector3 mouse = Vector3.zero;

        #region Host side

        internal static void HostTouch(float _x, float _y)
        {
            pending.Enqueue(new HostEvent { Kind = HostKind.Touch, X = _x, Y = _y });
        }

        internal static void HostDrag(float _x, float _y)
        {
            pending.Enqueue(new HostEvent { Kind = HostKind.Drag, X = _x, Y = _y });
        }

        internal static void HostRelease()
        {
            pending.Enqueue(new HostEvent { Kind = HostKind.Release });
        }

        internal static void HostKey(KeyCode _key, bool _down)
        {
            pending.Enqueue(new HostEvent { Kind = _down ? HostKind.KeyDown : HostKind.KeyUp, Key = _key });
        }

        internal static void Reset()
        {
            pending.Clear();
            held.Clear();
            down.Clear();
            up.Clear();
            touching = false;
            touch = default(Touch);
            mouseDown = false;
            mouseUp = false;
            mouse = Vector3.zero;
        }

        /// <summary>Start of a frame: last frame's transitions end, then one pending host event applies.</summary>
        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            mouseDown = false;
            mouseUp = false;
            if (touching)
            {
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    touching = false;
                }
                else
                {
                    touch.phase = TouchPhase.Stationary;
                    touch.deltaPosition = Vector2.zero;
                }
            }
            touch.deltaTime = Time.unscaledDeltaTime;
            if (pending.Count == 0)
            {
                return;
            }
            HostEvent e = pending.Dequeue();
            switch (e.Kind)
            {
                case HostKind.Touch:
                case HostKind.Drag:
                    var point = new Vector2(e.X, e.Y);
                    if (!touching || touch.phase == TouchPhase.Ended)
                    {
                        touching = true;
                        // A new touch always gets tapCount 1 here, even for quick repeated taps,
                        // which Unity counts up.
                        touch = new Touch
                        {
                            fingerId = 0, position = point, rawPosition = point, deltaPosition = Vector2.zero,
                            deltaTime = Time.unscaledDeltaTime, tapCount = 1, phase = TouchPhase.Began,
                            pressure = 1f, maximumPossiblePressure = 1f, type = TouchType.Direct,
                        };
                        mouseDown = true;
                    }
                    else
                    {
                        touch.deltaPosition = new Vector2(point.x - touch.position.x, point.y - touch.position.y);
                        touch.position = point;
                        touch.phase = TouchPhase.Moved;
                    }
                    mouse = new Vector3(point.x, point.y, 0f);
                    break;
                case HostKind.Release:
                    if (touching)
                    {
                        touch.phase = TouchPhase.Ended;
                        touch.deltaPosition = Vector2.zero;
                        mouseUp = true;
                    }
                    break;
                case HostKind.KeyDown:
                    if (held.Add(e.Key))
                    {
                        down.Add(e.Key);
                    }
                    break;
                case HostKind.KeyUp:
                    if (held.Remove(e.Key))
                    {
                        up.Add(e.Key);
                    }
                    break;
            }
        }

        #endregion

        #region Touch and mouse

        /// <summary>
        /// At most one touch is ever reported here. Unity reports every finger that is on the
        /// screen.
        /// </summary>
        public static int touchCount => touching ? 1 : 0;

        public static Touch GetTouch(int index)
        {
            if (!touching || index != 0)
            {
                throw new System.ArgumentException("Index out of bounds.");
            }
            return touch;
        }

        public static Vector3 mousePosition => mouse;

        public static bool GetMouseButton(int button)
        {
            // Only button 0, driven by the host touch, can ever read as pressed. Buttons 1 and 2
            // always give false here and in the Down and Up checks, while in Unity they follow the
            // real mouse.
            return button == 0 && touching && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        #endregion

        #region Keys

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        #endregion
    }

    /// <summary>
    /// Only some of Unity's key codes are listed in this stub. Unity's KeyCode enum has many more
    /// members.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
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
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }
}
