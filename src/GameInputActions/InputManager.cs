/*
 * Wraps the generated GameActions input asset and turns the Shot, Attract and Stop actions of its
 * Gameplay map into plain parameterless events. OnEnable builds and enables a fresh GameActions,
 * caches the three actions and hooks their performed and canceled callbacks; OnDisable unhooks
 * them. Listeners such as the player and the pause menu subscribe to the C# events on this
 * component, so they are not tied to any one GameActions instance.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace GameInputActions
{
    public class InputManager : MonoBehaviour
    {   
        GameActions _inputActions;

        InputAction _shot;
        InputAction _attract;
        InputAction _stop;

        #region Events
        public event System.Action ShotPerformedAction;
        public event System.Action ShotCanceledAction;

        public event System.Action AttractPerformedAction;
        public event System.Action AttractCanceledAction;

        public event System.Action StopPerformedAction;
        public event System.Action StopCanceledAction;
        #endregion

        private void OnEnable()
        {
            // A new asset is built on every enable, so the cached actions always belong to the
            // instance that was just enabled.
            _inputActions = new GameActions();
            _inputActions.Enable();

            _shot = _inputActions.Gameplay.Shot;
            _attract = _inputActions.Gameplay.Attract;
            _stop = _inputActions.Gameplay.Stop;

            _shot.performed += ShotPerformed;
            _shot.canceled += ShotCanceled;
            _attract.performed += AttractPerformed;
            _attract.canceled += AttractCanceled;
            _stop.performed += StopPerformed;
            _stop.canceled += StopCanceled;
        }

        private void OnDisable()
        {
            _shot.performed -= ShotPerformed;
            _shot.canceled -= ShotCanceled;

            _attract.performed -= AttractPerformed;
            _attract.canceled -= AttractCanceled;

            _stop.performed -= StopPerformed;
            _stop.canceled -= StopCanceled;
        }

        /// <summary>
        /// Each handler drops the callback context and raises the matching event; with no
        /// subscribers the ?. turns it into a no-op.
        /// </summary>
        private void ShotPerformed(InputAction.CallbackContext context) { ShotPerformedAction?.Invoke(); }
        private void ShotCanceled(InputAction.CallbackContext context) { ShotCanceledAction?.Invoke(); }

        private void AttractPerformed(InputAction.CallbackContext context) { AttractPerformedAction?.Invoke(); }
        private void AttractCanceled(InputAction.CallbackContext context) { AttractCanceledAction?.Invoke(); }

        private void StopPerformed(InputAction.CallbackContext context) { StopPerformedAction?.Invoke(); }
        private void StopCanceled(InputAction.CallbackContext context) { StopCanceledAction?.Invoke(); }
    }
}
