/*
 * None of the actions fires until Enable registers it with the input system, so Enable must run
 * before keys are pressed; after that, each key change goes to every registered action.
 */
using UnityEngine.InputSystem;

// The PlayerControls action map: Movement on W, A, S, D, Action on E, Quit on Q.
public class PlayerInputActions
{
    public readonly PlayerControlsActions PlayerControls = new PlayerControlsActions();

    public class PlayerControlsActions
    {
        public readonly InputAction Movement = new InputAction("Movement");
        public readonly InputAction Action = new InputAction("Action", binding: "<Keyboard>/e");
        public readonly InputAction Quit = new InputAction("Quit", binding: "<Keyboard>/q");

        public PlayerControlsActions()
        {
            // In the stub input system, opposite keys cancel and a diagonal is scaled to length 1,
            // so D with W reads about (0.707, 0.707).
            Movement.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
        }
    }

    public void Enable()
    {
        PlayerControls.Movement.Enable();
        PlayerControls.Action.Enable();
        PlayerControls.Quit.Enable();
    }
}
