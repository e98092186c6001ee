// Stand-in for Unity's Input System package: only the mouse, whose position the host sets and whose
// left button it presses and releases, and the input actions bound to it. No other devices, no assets.
using System;

namespace UnityEngine.InputSystem;

public enum InputActionType { Value, Button }

public class InputControl<TValue>
{
    public TValue value;
    public TValue ReadValue() => value;
}

public class ButtonControl : InputControl<float>
{
    internal event Action<bool> changed;
    public void Press() { value = 1; changed?.Invoke(true); }
    public void Release() { value = 0; changed?.Invoke(false); }
}

public class Mouse
{
    public static Mouse current { get; } = new();
    public InputControl<Vector2> position = new();
    public ButtonControl leftButton = new();
}

/// <summary>
/// An action bound to "<Mouse>/leftButton" or "<Mouse>/position": while enabled, pressing the button
/// raises performed and releasing it canceled.
/// </summary>
public class InputAction
{
    public struct CallbackContext { }
    public event Action<CallbackContext> performed, canceled;
    readonly bool button;

    public InputAction(string name, InputActionType type, string binding) => button = binding == "<Mouse>/leftButton";

    public void Enable()
    {
        if (button)
            Mouse.current.leftButton.changed += OnButton;
    }

    public void Disable() => Mouse.current.leftButton.changed -= OnButton;

    void OnButton(bool pressed) => (pressed ? performed : canceled)?.Invoke(new CallbackContext());
    public TValue ReadValue<TValue>() where TValue : struct => (TValue)(button ? Mouse.current.leftButton.ReadValue() : (object)Mouse.current.position.ReadValue());
}
