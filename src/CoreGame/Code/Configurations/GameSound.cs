using UnityEngine;

namespace CoreGame.Code.Configurations
{
    public class GameSound : MonoBehaviour
    {
        private void Awake()
        {
            // A later visit to this scene finds the kept copy and drops its own, so background
            // sounds don't stack.
            if (FindObjectsByType<GameSound>(FindObjectsSortMode.None).Length > 1)
            {
                Destroy(gameObject);
                return;
            }
            // Keeps this object, and its background sound, alive across scene loads.
            DontDestroyOnLoad(this);
        }
    }
}
