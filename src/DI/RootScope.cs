/*
 * Builds the application-wide container. It creates an input manager object and a scene-doors
 * object instantiated from the Resources prefab, keeps both alive across scene loads, and
 * registers their components for injection.
 */
using GameInputActions;
using Unity.VisualScripting;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace DI
{
    public class RootScope : LifetimeScope
    {
        protected override void Configure(IContainerBuilder builder)
        {
            var inputManagerObject = new GameObject("INPUT_MANAGER");
            // Without this, the next single-mode scene load would destroy the input manager.
            DontDestroyOnLoad(inputManagerObject);
            var inputManager = inputManagerObject.AddComponent<InputManager>();
            builder.RegisterComponent(inputManager);
            var sceneDoorsObject = Object.Instantiate(Resources.Load("UI/SceneDoors"));
            sceneDoorsObject.name = "SCENE_DOORS";
            DontDestroyOnLoad(sceneDoorsObject);
            // The prefab must carry a SceneDoors component, or null is registered.
            builder.RegisterComponent(sceneDoorsObject.GetComponent<SceneDoors>());
        }
    }
}
