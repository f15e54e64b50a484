/*
 * Loads the music volume from a JSON string in PlayerPrefs, or defaults it to full, and shows it
 * on a slider. Slider changes apply to the global audio volume at once, and the value is saved
 * back when settings are applied.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GameSettings
{
    [Range(0f, 1f)]
    public float MusicValue;

    public string SavedScene = "Level 1";
}

public class SettingsUI : MonoBehaviour
{
    GameSettings _gameSettings;

    [SerializeField]
    Slider _musicVolume;

    private void Awake()
    {
        if (!PlayerPrefs.HasKey("Settings"))
        {
            _gameSettings = new GameSettings();
            _gameSettings.MusicValue = 1;
        }
        else
        {
            string json = PlayerPrefs.GetString("Settings");
            _gameSettings = JsonUtility.FromJson<GameSettings>(json);
        }

        // Awake runs before OnEnable adds the listener, so this assignment does not change
        // AudioListener.volume.
        _musicVolume.value = _gameSettings.MusicValue;        
    }

    private void OnEnable()
    {
        _musicVolume.onValueChanged.AddListener(MusicVolumeUpdate);
    }

    private void OnDisable()
    {
        _musicVolume.onValueChanged.RemoveListener(MusicVolumeUpdate);
    }

    private void MusicVolumeUpdate(float value)
    {
        AudioListener.volume = _musicVolume.value;

        Debug.Log(value);
    }

    public void ApplySettings()
    {
        // Only MusicValue is updated; SavedScene keeps whatever was loaded, or its default.
        _gameSettings.MusicValue = _musicVolume.value;
        SaveSettings();
        gameObject.SetActive(false);
    }

    private void SaveSettings()
    {     
        string json = JsonUtility.ToJson(_gameSettings);
        Debug.Log(json);
        PlayerPrefs.SetString("Settings", json);
        PlayerPrefs.Save();
    }
}
