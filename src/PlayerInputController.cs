using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions: in Unity the class generated from its input actions asset, here the
/// plainest form of it, the action map "1st" with the mouse's left button and position.
/// </summary>
public class PlayerInputController
{
    public _1stActions _1st = new _1stActions();

    public void Enable()
    {
        _1st.LeftClick.Enable();
        _1st.MousePosition.Enable();
    }
    public void Disable()
    {
        _1st.LeftClick.Disable();
        _1st.MousePosition.Disable();
    }

    public class _1stActions
    {
        public InputAction LeftClick = new InputAction("LeftClick", InputActionType.Button, "<Mouse>/leftButton");
        public InputAction MousePosition = new InputAction("MousePosition", InputActionType.Value, "<Mouse>/position");
    }
}
