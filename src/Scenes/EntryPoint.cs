/*
 * Starts the game before the first scene loads. A static hook creates the only instance, applies
 * the stored music volume, then loads the main menu by way of an empty scene. It then runs
 * whichever SceneEntryPoint it finds there. Each scene load is awaited in turn, so the search runs
 * only after the target scene has finished loading.
 */
using System;
using CoreGame.Code.Configurations;
using UnityEngine;
using VContainer.Unity;
using UnityEngine.SceneManagement;
using Cysharp.Threading.Tasks;


namespace Scenes
{
    public class EntryPoint
    {
        [SerializeField] private LifetimeScope _rootContainer;

        private static EntryPoint _instance;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void AutostartGame()
        {
            _instance = new EntryPoint();
            // Forget starts the async chain without awaiting it, and the static field keeps the
            // instance referenced.
            _instance.RunGame().Forget();
        }

        private EntryPoint() 
        {
            
        }
        
        private async UniTask RunGame()
        {
            ApplySettings();
            await LoadAndStartMainMenu();
        }
        
        private async UniTask LoadAndStartGameplay()
        {
            await LoadScene(Scenes.EMPTY);
            await LoadScene(Scenes.GAMEPLAY);
            var sceneEntryPoint = UnityEngine.Object.FindAnyObjectByType<SceneEntryPoint>();
            // When the loaded scene has no SceneEntryPoint, ?. skips the call.
            sceneEntryPoint?.Run();
        }

        private async UniTask LoadAndStartMainMenu()
        {
            // Loading Empty first makes the old scene unload before the target scene loads.
            await LoadScene(Scenes.EMPTY);
            await LoadScene(Scenes.MAIN_MENU);
            var sceneEntryPoint = UnityEngine.Object.FindAnyObjectByType<SceneEntryPoint>();
            sceneEntryPoint?.Run();
        }

        private async UniTask LoadScene(string sceneName)
        {
            await SceneManager.LoadSceneAsync(sceneName);
        }
        
        private void ApplySettings()
        {
            GameSettings settings;
            if (!PlayerPrefs.HasKey("Settings"))
            {
                // When nothing is saved yet, the game starts at full volume (1).
                settings = new GameSettings();
                settings.MusicValue = 1;
            }
            else
            {
                settings = JsonUtility.FromJson<GameSettings>(PlayerPrefs.GetString("Settings"));
            }
            AudioListener.volume = settings.MusicValue;
        }
    }
}
