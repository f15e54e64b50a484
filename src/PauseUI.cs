/*
 * Pause menu toggled by the Stop input action. It can spawn a settings panel from Resources and
 * closes any such panel when hidden. It asks the level entry point to load the main menu or reload
 * the current scene.
 */
using CoreGame.Code.Configurations;
using Cysharp.Threading.Tasks;
using GameInputActions;
using UnityEngine;
using UnityEngine.SceneManagement;
using VContainer;

public class PauseUI : MonoBehaviour
{
    [SerializeField] 
    LevelEntryPoint _sceneEntryPoint;

    InputManager _inputManager;

    GameObject _settings;

    [Inject]
    void Init(InputManager inputManager)
    {
        _inputManager = inputManager;
        // Subscribed here and removed only in OnDestroy, so Stop still runs while this object is
        // inactive and can reactivate it.
        _inputManager.StopPerformedAction += Stop;
    }

    private void OnDestroy()
    {
        _inputManager.StopPerformedAction -= Stop;
    }

    private void Stop()
    {
        gameObject.SetActive(!gameObject.activeSelf);

        if (_settings != null)
        {
            Destroy(_settings);
            _settings = null;
        }
    }

    public async void Continue()
    {
        gameObject.SetActive(false);

        if (_settings != null)
        {
            Destroy(_settings);
            _settings = null;
        }
    }

    public void Settings()
    {
        if(_settings == null)
        {
            // Loaded and instantiated once, then reused until the menu hides and destroys it.
            _settings = (GameObject)Instantiate(Resources.Load("UI/Settings/Settings"));
            _settings.SetActive(true);
        }
        else
        {
            if(!_settings.activeSelf)
            _settings.SetActive(true);
        }
    }

    public void Exit()
    {
        _sceneEntryPoint?.LoadNextScene("MainMenu");   
    }

    public void Restart()
    {    
        // Reloads the active scene by its name.
        _sceneEntryPoint?.LoadNextScene(SceneManager.GetActiveScene().name);
    }

}
