/*
 * Drives the settings screen: one on/off toggle per SettingsType, stored in GlobalGameManager's
 * settings data, plus table change, theme and background choices. LoadData builds the toggles from
 * the stored settings. Each click flips one entry, saves it and swaps the sprite, and the music
 * entry also switches the background music. The background index is kept in player prefs, and the
 * in-game background is redrawn when a GamePlayManager is present.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsScript : MonoBehaviour {

    GamePlayManager _GamePlayManager;
    public static SettingsScript instance;
    public GameObject[] checkMarks;
    [HideInInspector]
    public bool isSettings;
    public Sprite onSprite, offSprite;
    SettingsData settingData;

    [Header("Select Theme")]
    public GameObject selectTheme;

    private void Awake()
    {
        instance = this;
    }

    void Start () {
        _GamePlayManager = GetComponent<ScreenScript>().GetGamePlayManager();
        LoadData();
    }

    public void LoadData()
    {
        // Enum.GetNames lists names by value, and i is later compared with
        // (int)SettingsType.MUSIC, so settings positions must line up with the enum values.
        string[] settingsKeys = System.Enum.GetNames(typeof(SettingsType));
        settingData = GlobalGameManager.instance.GetSettingsData();
        for (int i = 0; i<settingsKeys.Length; i++)
        {
            // Each toggle is found at a child path made of the enum name plus /ToggleButton.
            Button settingButton = transform.Find(settingsKeys[i] + "/ToggleButton").gameObject.GetComponent<Button>();
            int index = i;
            var buttonImage = settingButton.gameObject.GetComponent<Image>();
            // Each call to LoadData adds another listener to every toggle.
            settingButton.onClick.AddListener(() => OnClickOnSettings(index, buttonImage));
            if (settingData.settings != null)
            {
                if (settingData.settings[i])
                {
                    buttonImage.sprite = onSprite;
                }
                else
                {
                    buttonImage.sprite = offSprite;
                }
            }
            else
            {
                Debug.LogError("Null Reference Exception found settingData is null ");
            }
        }
    }

    public void OnClickOnSettings(int settingsIndex, Image buttonImage)
    {
        // The new state is saved before the sprite and music follow it.
        settingData.settings[settingsIndex] = !settingData.settings[settingsIndex];

        GlobalGameManager.instance.SetSettingsData(settingData);

        if (settingData.settings[settingsIndex])
        {
            buttonImage.sprite = onSprite;
        }
        else
        {
            buttonImage.sprite = offSprite;
        }

        if(settingsIndex == (int)SettingsType.MUSIC)
        {
            SoundManager.instance.ToggleBgMusic(settingData.settings[settingsIndex]);
        }

        SoundManager.instance.PlayClickSound();
    }

    public void OnClickOnTable()
    {
        SoundManager.instance.PlayClickSound();

        if (MainMenuController.instance != null)
        {
            // While the button lock is set, the tap does nothing; otherwise the lock is set before
            // the screens switch.
            if (MainMenuController.instance.IsButtonLock())
            {
                return;
            }

            MainMenuController.instance.ToggleButtonLock(true);
            MainMenuController.instance.ToggleScreen(ScreenType.TABLE_SELECTION, true, true);
            MainMenuController.instance.DestroyOldScreens(ScreenType.SETTINGS, true);
            FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Change_Table, 0);
        }
    }

    public void OpenTerms()
    {
        Application.OpenURL("");
    }

    public void OpenPrivacyPolicy()
    {
        Application.OpenURL("");
    }

    public void SelectAmbience()
    {
        if(GlobalGameManager.instance.GetSceneName() == GameScenes.MainMenu)
        {
            MainMenuController.instance.ToggleScreen(ScreenType.THEME, true, true);
        }
        else if(GlobalGameManager.instance.GetSceneName() == GameScenes.GamePlay)
        {
            // Opening the panel re-applies the saved index so the check mark shows the current
            // choice; a second call closes the panel.
            if (!selectTheme.activeSelf)
            {
                selectTheme.SetActive(true);
                OnSelectBG(PlayerPrefsData.GetInt(PrefsKey.SelectedAmbienceIndex));
            }
            else
            {
                selectTheme.SetActive(false);
            }
        }
    }

    public void OnSelectBG(int index)
    {
        // Only the check mark at index is shown; an index outside the array shows none.
        for (int i = 0; i < checkMarks.Length; i++)
        {
            checkMarks[i].SetActive(i == index);
        }
        PlayerPrefsData.SaveData(PrefsKey.SelectedAmbienceIndex, index);
        // Skipped when Start found no GamePlayManager.
        _GamePlayManager?.InGameUiManager.AdjustBackground();
    }
}
