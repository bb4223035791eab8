// A stand-in for Unity's Input System (Keyboard, Mouse) and EnhancedTouch, not Unity: the host sets each control's
// state, and every frame takes its edges against the last frame.
namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        bool wasPressed;

        public bool isPressed { get; set; }
        public bool wasPressedThisFrame { get; private set; }
        public bool wasReleasedThisFrame { get; private set; }

        internal void Edge()
        {
            (wasPressedThisFrame, wasReleasedThisFrame) = (isPressed && !wasPressed, !isPressed && wasPressed);
            wasPressed = isPressed;
        }
    }

    public class Vector2Control
    {
        public Vector2 value { get; set; }

        public Vector2 ReadValue() => value;
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new();
        public readonly ButtonControl spaceKey = new(), escapeKey = new();
    }

    public class Mouse
    {
        public static Mouse current { get; } = new();
        public readonly Vector2Control position = new();
        public readonly ButtonControl leftButton = new(), rightButton = new();
    }
}

namespace UnityEngine.InputSystem.EnhancedTouch
{
    public class Touch { }
}
