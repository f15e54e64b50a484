using UnityEngine;

namespace Interaction
{
    /// <summary>
    /// The two ways a collision can change direction: mirror it, or add to it.
    /// </summary>
    internal enum Interaction
    {
        Reflect,
        SumDirection
    }
    
    /// <summary>
    /// Implemented by objects that change the direction of whatever collides with them.
    /// </summary>
    public interface IInteractive
    {
        /// <param name="collision2D"> Collision information </param>
        /// <param name="objectDirection"> Vector movement of an object </param>
        /// <returns> New vector movement of an object </returns>
        Vector2 InteractDirection(Collision2D collision2D, Vector2 objectDirection);
    }
}
