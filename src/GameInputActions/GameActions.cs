using UnityEngine.InputSystem;

namespace GameInputActions
{
    /// <summary>
    /// The game's input actions, in the plain form the Input System generates from an actions
    /// asset: map Gameplay with Shot (left mouse button), Attract (right mouse button) and Stop
    /// (Escape).
    /// </summary>
    public class GameActions
    {
        public GameActions()
        {
            Gameplay = new GameplayActions(
                new InputAction("Shot", binding: "<Mouse>/leftButton"),
                new InputAction("Attract", binding: "<Mouse>/rightButton"),
                new InputAction("Stop", binding: "<Keyboard>/escape"));
        }

        public GameplayActions Gameplay { get; }

        public void Enable()
        {
            Gameplay.Shot.Enable();
            Gameplay.Attract.Enable();
            Gameplay.Stop.Enable();
        }

        public class GameplayActions
        {
            public GameplayActions(InputAction shot, InputAction attract, InputAction stop)
            {
                Shot = shot;
                Attract = attract;
                Stop = stop;
            }

            public InputAction Shot { get; }
            public InputAction Attract { get; }
            public InputAction Stop { get; }
        }
    }
}
