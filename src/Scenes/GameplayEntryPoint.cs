/*
 * Reads the stored settings the same way the game entry point does and loads the scene saved in
 * them. When nothing has been stored yet, it builds fresh defaults.
 */
using CoreGame.Code.Configurations;
using UnityEngine;

namespace Scenes
{
    public class GameplayEntryPoint : SceneEntryPoint
    {
        public override void Run()
        {
            GameSettings settings;
            if (!PlayerPrefs.HasKey("Settings"))
            {
                settings = new GameSettings();
                settings.MusicValue = 1;
            }
            else
            {
                settings = JsonUtility.FromJson<GameSettings>(PlayerPrefs.GetString("Settings"));
            }
            LoadScene(settings.SavedScene);
        }
    }
}
