/*
 * Shows the win UI when the player enters this trigger. When that UI raises its next-scene event,
 * the door animation opens, the scene mapped from the serialized level number starts loading, and
 * progress is saved. Progress is kept as GameSettings JSON in PlayerPrefs under the Settings key.
 * Existing settings are read back first, so only SavedScene changes.
 */
using System.Collections.Generic;

using CoreGame.Code.Configurations;

using UnityEngine;

namespace CoreGame.Code
{
    public class FinishDoor : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private int _nextLevel;
        [SerializeField]
        private LevelEntryPoint _levelEntryPoint;

        [SerializeField]
        private WinUI _winUI;
        [SerializeField]
        private GameObject _winUIObject;
        /// <summary>
        /// Maps level numbers to scene names, where 11 is the main menu reached after level 10.
        /// </summary>
        private Dictionary<int, string> _levels = new Dictionary<int, string>()
        {
            {1,"Level 1" },
            {2,"Level 2" },
            {3,"Level 3" },
            {4,"Level 4" },
            {5,"Level 5" },
            {6,"Level 6" },
            {7,"Level 7" },
            {8,"Level 8" },
            {9,"Level 9" },
            {10,"Level 10" },
            {11,"MainMenu" },

        };
        private void OnEnable()
        {
            _winUI.NextSceneLoad += LoadNext;
        }
        private void OnDisable()
        {
            _winUI.NextSceneLoad -= LoadNext;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {

            if (collision.tag == "Player")
            {
                _winUIObject.SetActive(true);
            }
        }
        void LoadNext()
        {
            _animator.SetBool("Open", true);
            _levelEntryPoint.LoadNextScene(_levels.GetValueOrDefault(_nextLevel));
            GameSettings settings;
            if (!PlayerPrefs.HasKey("Settings"))
            {
                 settings = new GameSettings();
                // When the next level is 11 (the menu), Level 1 is saved instead of MainMenu, so
                // finishing level 10 stores Level 1; a next level of 4 saves Level 4.
                settings.SavedScene = _levels.GetValueOrDefault(_nextLevel==11?1:_nextLevel);
            }
            else
            {
                settings = JsonUtility.FromJson<GameSettings>(PlayerPrefs.GetString("Settings"));
                settings.SavedScene = _levels.GetValueOrDefault(_nextLevel == 11 ? 1 : _nextLevel);
            }
           

            var data = JsonUtility.ToJson(settings);
            PlayerPrefs.SetString("Settings", data);
            PlayerPrefs.Save();
        }
    }
}
