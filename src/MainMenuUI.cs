/*
 * Main menu buttons: start loads the Gameplay scene through the injected entry point, settings
 * shows the settings panel and exit quits the application.
 */
using CoreGame.Code.Configurations;
using UnityEngine;
using VContainer;

public class MainMenuUI : MonoBehaviour
{
    MainMenuEntryPoint _entryPoint;

    [SerializeField]
    GameObject _settingsUI;

    /// <summary>
    /// VContainer calls this to supply the entry point before any button is used.
    /// </summary>
    [Inject]
    void Init(MainMenuEntryPoint mainMenuEntryPoint)
    {   
        _entryPoint = mainMenuEntryPoint;
    }


    public void StartGame()
    {
        _entryPoint.LoadNextScene("Gameplay");  
    }

    public void Settings()
    {
        _settingsUI.SetActive(true);
    }

    public void Exit()
    {
        Application.Quit();
    }
    
}
