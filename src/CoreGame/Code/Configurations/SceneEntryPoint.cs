/*
 * Base for per-scene entry points: injection stores the shared doors and calls Run. LoadNextScene
 * closes the doors, loads an empty scene and then the target, reopens the doors, and runs the
 * entry point it finds afterward.
 */
using System;

using Cysharp.Threading.Tasks;

using UnityEngine;
using UnityEngine.SceneManagement;

using VContainer;

namespace CoreGame.Code.Configurations
{
    public abstract class SceneEntryPoint : MonoBehaviour
    {
        protected SceneDoors _sceneDoors;
        [Inject]
        private void Init(SceneDoors sceneDoors)
        {
            _sceneDoors = sceneDoors;
            Run();
        }
        public virtual void Run()
        {
        }

        public virtual async void LoadNextScene(string sceneName)
        {

            _sceneDoors.CloseDoors();
            await UniTask.Delay(500);
            await LoadScene("Empty");
            await LoadScene(sceneName);
            _sceneDoors.OpenDoors();


            // If no entry point is found, Run is skipped.
            FindAnyObjectByType<SceneEntryPoint>()?.Run();


        }
        protected async UniTask LoadScene(string sceneName)
        {
            await SceneManager.LoadSceneAsync(sceneName);
        }
    }
}
