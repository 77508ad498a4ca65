// Stand-in for Unity's Input System: a Mouse and a Keyboard whose state changes only when the host
// or a test sets it (Press, Release, Set); wasPressedThisFrame holds until the frame ends.
namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        readonly ButtonControl group;
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }

        public ButtonControl(ButtonControl group = null) { this.group = group; }

        public void Press()
        {
            if (!isPressed) wasPressedThisFrame = true;
            isPressed = true;
            group?.Press();
        }

        public void Release()
        {
            isPressed = false;
            if (group != null) group.isPressed = false;
        }

        internal void EndFrame() => wasPressedThisFrame = false;
    }

    public class Vector2Control
    {
        Vector2 value;
        public Vector2 ReadValue() => value;
        public void Set(Vector2 v) => value = v;
    }

    public class Mouse
    {
        /// <summary>
        /// Unity's Input System gives null here when no mouse is connected. This stub always has
        /// one, and the same holds for Keyboard.current.
        /// </summary>
        public static Mouse current { get; internal set; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
        /// <summary>Movement this frame; back to zero when the frame ends.</summary>
        public Vector2Control delta { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();
    }

    public class Keyboard
    {
        public static Keyboard current { get; internal set; } = new Keyboard();
        public ButtonControl anyKey { get; }
        public ButtonControl mKey { get; }

        public Keyboard()
        {
            anyKey = new ButtonControl();
            mKey = new ButtonControl(anyKey);
        }
    }

    internal static class InputState
    {
        internal static void EndFrame()
        {
            Mouse.current.leftButton.EndFrame();
            Mouse.current.delta.Set(Vector2.zero);
            Keyboard.current.anyKey.EndFrame();
            Keyboard.current.mKey.EndFrame();
        }

        internal static void Reset()
        {
            Mouse.current = new Mouse();
            Keyboard.current = new Keyboard();
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : EventSystems.BaseInputModule { }
}
