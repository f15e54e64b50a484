using System.Runtime.CompilerServices;

using UnityEngine;

namespace CoreGame.Code.Configurations
{
    public class GameSound : MonoBehaviour
    {
        private void Awake()
        {
            // Keeps this object, and its background sound, alive across scene loads.
            DontDestroyOnLoad(this);
        }
    }
}
