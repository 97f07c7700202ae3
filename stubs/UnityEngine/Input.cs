// Stand-in for Unity's Input: no device; the host sets the touch count and presses keys for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static int touchCount { get; set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        internal static void BeginFrame(HashSet<KeyCode> pressed)
        {
            down.Clear();
            down.UnionWith(pressed);
        }

        internal static void EndFrame()
        {
            down.Clear();
        }

        internal static void Reset()
        {
            down.Clear();
            touchCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }
}
