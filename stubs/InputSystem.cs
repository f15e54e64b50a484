// Stand-in for Unity's Input System (UnityEngine.InputSystem): there are no devices here, so the
// host raises an enabled action's performed or canceled by its name, and sets the mouse position.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        static readonly List<InputAction> _enabled = new List<InputAction>();

        /// <param name="binding">The control path, kept only as a name here: no device reads it.</param>
        public InputAction(string name = null, string binding = null)
        {
            this.name = name;
        }

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public string name { get; }

        public void Enable()
        {
            if (!_enabled.Contains(this))
            {
                _enabled.Add(this);
            }
        }

        internal static void Reset() => _enabled.Clear();

        /// <summary>
        /// Raises performed (or canceled) on each enabled action of that name; false when there is none.
        /// </summary>
        public static bool Raise(string name, bool performed)
        {
            var actions = _enabled.Where(action => action.name == name).ToList();
            foreach (var action in actions)
            {
                (performed ? action.performed : action.canceled)?.Invoke(new CallbackContext());
            }
            return actions.Count > 0;
        }

        public struct CallbackContext
        {
        }
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();
    }

    public class Vector2Control
    {
        Vector2 _value;

        public Vector2 ReadValue() => _value;

        public void Set(Vector2 value) => _value = value;
    }
}
