/*
 * Raises the player's death event once, when an object tagged Player leaves this trigger.
 */
using UnityEngine;

namespace CoreGame.Code
{
    public class DeathTrigger : MonoBehaviour
    {
        private bool _isDeath;
        void Awake()
        {
            _isDeath = false;
        }
        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.tag=="Player"&&!_isDeath)
            {
                collision.GetComponent<Player.Player>().PlayerDeath?.Invoke();
                // Repeat exits during the reload delay don't fire death again.
                _isDeath = true;
            }
        }
    }
}
