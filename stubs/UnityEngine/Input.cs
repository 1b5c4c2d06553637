// Stand-in for UnityEngine's legacy Input (headless; not Unity's code): the host moves the mouse and releases buttons;
// a release reads as "up" during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> released = new HashSet<string>();
        static readonly HashSet<string> pending = new HashSet<string>();

        static Input()
        {
            EngineHost.BeforeUpdate += () => { released.Clear(); released.UnionWith(pending); pending.Clear(); };
            EngineHost.OnReset += () => { released.Clear(); pending.Clear(); mousePosition = Vector3.zero; };
        }

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonUp(int button) => released.Contains("mouse" + button);
        public static bool GetButtonUp(string buttonName) => released.Contains(buttonName);

        /// Host: moves the mouse to a screen position.
        public static void MoveMouse(Vector3 position) => mousePosition = position;
        /// Host: releases a mouse button (0 left) or a named button; it reads as up during the next frame.
        public static void ReleaseMouseButton(int button) => pending.Add("mouse" + button);
        public static void ReleaseButton(string buttonName) => pending.Add(buttonName);
    }
}
