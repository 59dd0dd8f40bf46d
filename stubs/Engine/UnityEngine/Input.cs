// Stand-in for the Unity engine: Input (no touch or mouse here unless set; the device stand-in presses the back key and puts fingers on the screen), attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>Presses a key: GetKeyDown and GetKeyUp see it during the next frame.</summary>
        public static void PressKey(KeyCode key) { lock (pressed) pressed.Add(key); }

        internal static void BeginFrame()
        {
            down.Clear();
            lock (pressed)
            {
                down.UnionWith(pressed);
                pressed.Clear();
            }
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>Set by the device stand-in or a test: a touch screen, fingers, a pointer (following the first finger unless set), a wheel.</summary>
        public static bool touchSupported { get; set; }
        public static Touch[] touches { get { return fingers.ToArray(); } set { fingers = new List<Touch>(value); } }
        public static Vector3 mousePosition { get { return mouse ?? (fingers.Count > 0 ? (Vector3)fingers[0].position : Vector3.zero); } set { mouse = value; } }
        public static Vector2 mouseScrollDelta { get; set; }
        static List<Touch> fingers = new List<Touch>();
        static Vector3? mouse;
        public static int touchCount { get { return fingers.Count; } }
        public static Touch GetTouch(int index) { if (index >= fingers.Count) throw new ArgumentException("Index out of bounds."); return fingers[index]; }

        internal static void Reset()
        {
            touchSupported = false;
            fingers.Clear();
            mouse = null;
            mouseScrollDelta = Vector2.zero;
        }
        /// <summary>
        /// Always false in this stub, unlike Unity, which is true in the frame the given mouse
        /// button is pressed or released.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    /// <summary>
    /// Both attributes drop their argument here, whereas Unity keeps it in a public height or
    /// header field.
    /// </summary>
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
