/*
 * Reloads the active level one second after the serialized player reports death, using the base
 * class's transition through closing doors and an empty scene.
 */
using System;


using Cysharp.Threading.Tasks;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace CoreGame.Code.Configurations
{
    public class LevelEntryPoint : SceneEntryPoint
    {
        [SerializeField]
        private Player.Player _player;
        /// <summary>
        /// The handler is attached only while this component is enabled, so a disabled entry point
        /// ignores deaths.
        /// </summary>
        private void OnEnable()
        {
            _player.PlayerDeath += ReloadScene;
        }

        private void OnDisable()
        {
            _player.PlayerDeath -= ReloadScene;
        }
        private async void ReloadScene()
        {

            await UniTask.Delay(1000);
            LoadNextScene(SceneManager.GetActiveScene().name);
        }
    }
}
