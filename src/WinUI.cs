/*
 * A win screen that freezes game time while shown, and restores normal time before announcing the
 * next scene or loading the main menu.
 */
using CoreGame.Code.Configurations;
using UnityEngine;

public class WinUI : MonoBehaviour
{
    [SerializeField] 
    LevelEntryPoint _entryPoint;


    public event System.Action NextSceneLoad; 

    private void OnEnable()
    {
        Time.timeScale = 0;
    }


    public void NextScene()
    {
        // Restored first so that the following scene does not start frozen.
        Time.timeScale = 1;
        NextSceneLoad?.Invoke();
    }

    public void MainMenu()
    {
        Time.timeScale = 1;
        _entryPoint.LoadNextScene("MainMenu");
    }
}
