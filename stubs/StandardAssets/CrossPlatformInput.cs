// Stand-in for Unity Standard Assets' CrossPlatformInputManager: named virtual axes that on-screen
// controls register and update, and virtual buttons pressed by on-screen buttons (or the host).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();
        private static Dictionary<string, int> pressed_frame = new Dictionary<string, int>();

        public class VirtualAxis
        {
            public string name { get; private set; }
            private float value;
            public VirtualAxis(string name) { this.name = name; }
            public void Update(float value) { this.value = value; }
            public float GetValue { get { return value; } }
            public void Remove() { UnRegisterVirtualAxis(name); }
        }

        public static bool AxisExists(string name) { return axes.ContainsKey(name); }
        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name)) { Debug.LogError("There is already a virtual axis named " + axis.name + " registered."); return; }
            axes[axis.name] = axis;
        }
        public static void UnRegisterVirtualAxis(string name) { axes.Remove(name); }
        public static float GetAxis(string name) { VirtualAxis a; return axes.TryGetValue(name, out a) ? a.GetValue : 0f; }
        public static float GetAxisRaw(string name) { return GetAxis(name); }

        public static void SetButtonDown(string name) { if (!pressed_frame.ContainsKey(name)) pressed_frame[name] = Time.frameCount; }
        public static void SetButtonUp(string name) { pressed_frame.Remove(name); }
        public static bool GetButton(string name) { return pressed_frame.ContainsKey(name); }
        public static bool GetButtonDown(string name) { int f; return pressed_frame.TryGetValue(name, out f) && f == Time.frameCount - 1; }
    }
}
