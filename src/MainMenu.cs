/*
 * Drives the title-screen menu: it shows one of eight panels at a time, applies and saves audio,
 * music, window mode and resolution through PlayerPrefs, and starts a level by storing a TextAsset
 * in LevelManager's static signalFileToLoad before loading a scene by build index. Awake keeps
 * only the preset resolutions the monitor reports, applies the saved settings and then shows the
 * root panel. toggleResolution requests a size and resets resSwitched, which Update counts over
 * later frames before saving the size it reads back. Each change to the progress keys is followed
 * by re-running init on the LevelSelectButton children of levelList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class MainMenu : MonoBehaviour {
    public GameObject rootMenu;
    public GameObject instructionsMenu;
    public GameObject settingsMenu;
    public GameObject creditsMenu;
    public GameObject quitGameMenu;
    public GameObject levelSelectMenu;
    public GameObject deleteProgressMenu;
    public GameObject progressDeletedMenu;
    /// <summary>
    /// Level that startNewGame hands to LevelManager.
    /// </summary>
    public TextAsset initialLevel;

    // Settings stuff
    public TextMeshProUGUI audioSettingsText;
    public TextMeshProUGUI musicSettingsText;
    public TextMeshProUGUI windowModeSettingsText;
    public TextMeshProUGUI resolutionText;

    /// <summary>
    /// Preset sizes built in Awake, smallest first, reduced to those matching a mode in
    /// Screen.resolutions; toggleResolution cycles through them in this order.
    /// </summary>
    List<Resolution> resolutions;
    /// <summary>
    /// Frame counter for a pending resolution change: toggleResolution sets it to 0, Update raises
    /// it to 1 and then 2 on the next frames, saves the size on the frame it reads 2, and leaves it
    /// at 3. Starting at 3 means nothing is saved until a change is requested.
    /// </summary>
    int resSwitched = 3;

    /// <summary>
    /// Level that playLevel hands to LevelManager.
    /// </summary>
    public TextAsset selectedSignalFile;

    /// <summary>
    /// Parent whose LevelSelectButton descendants are re-initialised after the progress keys
    /// change.
    /// </summary>
    public GameObject levelList;

    /// <summary>
    /// Read only for its levelSequence, which decides which per-level keys deleteProgress removes.
    /// </summary>
    public LevelManager levelManagerPrefab;

    void Awake() {
        resolutions = new List<Resolution>();
        // Resolution is a struct, so each Add stores a copy and the same variable can be reused
        // for the next preset.
        Resolution resToAdd = new Resolution();
        resToAdd.width = 960;
        resToAdd.height = 540;
        resolutions.Add(resToAdd);

        resToAdd.width = 1280;
        resToAdd.height = 720;
        resolutions.Add(resToAdd);

        resToAdd.width = 1366;
        resToAdd.height = 768;
        resolutions.Add(resToAdd);

        resToAdd.width = 1600;
        resToAdd.height = 900;
        resolutions.Add(resToAdd);

        resToAdd.width = 1920;
        resToAdd.height = 1080;
        resolutions.Add(resToAdd);

        resToAdd.width = 2560;
        resToAdd.height = 1440;
        resolutions.Add(resToAdd);

        resToAdd.width = 3200;
        resToAdd.height = 1800;
        resolutions.Add(resToAdd);

        resToAdd.width = 3840;
        resToAdd.height = 2160;
        resolutions.Add(resToAdd);

        //remove resolutions that are not supported by user's monitor
        for (int i = resolutions.Count - 1; i > -1; i--) {
            bool supportedRes = false;
            // A preset counts as supported only if some reported mode has exactly the same width
            // and height.
            foreach (Resolution res in Screen.resolutions) {
                if (res.width == resolutions[i].width) {
                    if (res.height == resolutions[i].height) {
                        supportedRes = true;
                        break;
                    }
                }
            }
            if (!supportedRes) {
                // Removing by index is safe because the loop runs from the end; dropping index 7,
                // for example, leaves indices 0 to 6 unchanged for the passes still to come.
                resolutions.RemoveAt(i);
            }
        }

        // Set setting label text.
        if (!PlayerPrefs.HasKey("MusicEnabled")) {
            // A missing key is written as 1, so music, audio and fullscreen all default to on for
            // a first run.
            PlayerPrefs.SetInt("MusicEnabled", 1);
            musicSettingsText.text = "Music: On";
        }
        else {
            // For music, Awake only sets the label; the BGM volume is not changed here.
            if (PlayerPrefs.GetInt("MusicEnabled") == 1) {
                musicSettingsText.text = "Music: On";
            }
            else {
                musicSettingsText.text = "Music: Off";
            }
        }

        if (!PlayerPrefs.HasKey("AudioEnabled")) {
            PlayerPrefs.SetInt("AudioEnabled", 1);
            audioSettingsText.text = "All Audio: On";
        }
        else {
            if (PlayerPrefs.GetInt("AudioEnabled") == 1) {
                audioSettingsText.text = "All Audio: On";
            }
            else {
                audioSettingsText.text = "All Audio: Off";
                // Only the off case touches the listener; when audio is on, Awake leaves
                // AudioListener.volume as it is.
                AudioListener.volume = 0;
            }
        }

        if (!PlayerPrefs.HasKey("IsFullscreen")) {
            PlayerPrefs.SetInt("IsFullscreen", 1);
            windowModeSettingsText.text = "Mode: Fullscreen";
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
        }
        else {
            if (PlayerPrefs.GetInt("IsFullscreen") == 1) {
                windowModeSettingsText.text = "Mode: Fullscreen";
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            }
            else {
                windowModeSettingsText.text = "Mode: Windowed";
                Screen.fullScreenMode = FullScreenMode.Windowed;
            }
        }

        // This runs after the window mode above, so SetResolution receives the mode just chosen;
        // in this class resX and resY are only written as a pair.
        if (PlayerPrefs.HasKey("resX")) {
            Screen.SetResolution(PlayerPrefs.GetInt("resX"), PlayerPrefs.GetInt("resY"),  Screen.fullScreenMode);
            resolutionText.text = "Resolution: " + PlayerPrefs.GetInt("resX") + "x" + PlayerPrefs.GetInt("resY");
        }
        else {
            // With no saved size, only the label is set, using the window size or, in exclusive
            // full screen, the display mode.
            resolutionText.text = "Resolution: " + getCurrResolution().width + "x" + getCurrResolution().height;
        }
        gameObject.SetActive(true);
        // Opens the menu on the root panel, with all other panels hidden.
        showRootMenu();
    }

    // MAIN MENU STUFF

    public void startNewGame() {
        // The static field carries the chosen TextAsset across the scene load, which replaces this
        // menu's objects.
        LevelManager.signalFileToLoad = initialLevel;
        SceneManager.LoadScene(2);
    }

    // GENERIC PAUSE MENU STUFF

    public void showPauseMenu() {
      
    }

    public void hidePauseMenu() {
        // Hides the whole menu object, panels included.
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update() {


        // Runs on the third Update after toggleResolution. This gives Screen.SetResolution time to
        // take effect before the size is read back and stored, so the saved and displayed size is
        // the one reached, which can differ from the preset requested.
        if (resSwitched == 2) {
            PlayerPrefs.SetInt("resX", getCurrResolution().width);
            PlayerPrefs.SetInt("resY", getCurrResolution().height);
            resolutionText.text = "Resolution: " + PlayerPrefs.GetInt("resX") + "x" + PlayerPrefs.GetInt("resY");
            Debug.Log("actual  Res: " + getCurrResolution().width + "x" + getCurrResolution().height);
            resSwitched++;
        }
        else if (resSwitched < 2) {
            resSwitched++;
        }

        // F11 sets both progress keys to 100 and re-initialises every LevelSelectButton under
        // levelList, inactive ones included because of the true argument, so the buttons reflect
        // the new values at once.
        if(Input.GetKeyDown(KeyCode.F11) == true)
        {
            PlayerPrefs.SetInt("UnlockedLevel", 100);
            PlayerPrefs.SetInt("CompletedLevel", 100);
            foreach(LevelSelectButton button in levelList.transform.GetComponentsInChildren<LevelSelectButton>(true)) {
                button.init();
            }
        }

    }

    void OnEnable() {
    }

    /// <summary>
    /// Each show method activates exactly one of the eight panels and deactivates the other seven,
    /// so a new panel has to be added to all of them.
    /// </summary>
    public void showRootMenu() {
        rootMenu.SetActive(true);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(false);
        levelSelectMenu.SetActive(false);
        deleteProgressMenu.SetActive(false);
        progressDeletedMenu.SetActive(false);
    }

    public void showInstructionsMenu() {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(true);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(false);
        levelSelectMenu.SetActive(false);
        deleteProgressMenu.SetActive(false);
        progressDeletedMenu.SetActive(false);
    }

    public void showSettingsMenu() {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(true);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(false);
        levelSelectMenu.SetActive(false);
        deleteProgressMenu.SetActive(false);
        progressDeletedMenu.SetActive(false);
    }

    public void showCreditsMenu() {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(true);
        quitGameMenu.SetActive(false);
        levelSelectMenu.SetActive(false);
        deleteProgressMenu.SetActive(false);
        progressDeletedMenu.SetActive(false);
    }

    public void showQuitGameMenu() {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(true);
        levelSelectMenu.SetActive(false);
        deleteProgressMenu.SetActive(false);
        progressDeletedMenu.SetActive(false);
    }

    public void showLevelSelectMenu() {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(false);
        levelSelectMenu.SetActive(true);
        deleteProgressMenu.SetActive(false);
        progressDeletedMenu.SetActive(false);
    }

    public void showDeleteProgressMenu()
    {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(false);
        levelSelectMenu.SetActive(false);
        deleteProgressMenu.SetActive(true);
        progressDeletedMenu.SetActive(false);
    }

    public void showProgressDeletedMenu()
    {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(false);
        levelSelectMenu.SetActive(false);
        deleteProgressMenu.SetActive(false);
        progressDeletedMenu.SetActive(true);
    }

    /// <summary>
    /// Flips AudioEnabled and the listener volume between 1 and 0 and saves the new value at once;
    /// a missing key is treated as off, so the first call turns audio on.
    /// </summary>
    public void toggleAudio() {
        if (!PlayerPrefs.HasKey("AudioEnabled")) {
            PlayerPrefs.SetInt("AudioEnabled", 1);
            audioSettingsText.text = "All Audio: On";
            AudioListener.volume = 1;
        }
        else {
            if (PlayerPrefs.GetInt("AudioEnabled") == 1) {
                PlayerPrefs.SetInt("AudioEnabled", 0);
                audioSettingsText.text = "All Audio: Off";
                AudioListener.volume = 0;
            }
            else {
                PlayerPrefs.SetInt("AudioEnabled", 1);
                audioSettingsText.text = "All Audio: On";
                AudioListener.volume = 1;
            }
        }
    }

    /// <summary>
    /// Works like toggleAudio but for the BGM source, whose on volume is AudioManager's bgmVol
    /// rather than 1.
    /// </summary>
    public void toggleMusic() {
        if (!PlayerPrefs.HasKey("MusicEnabled")) {
            PlayerPrefs.SetInt("MusicEnabled", 1);
            musicSettingsText.text = "Music: On";
            AudioManager.manager.BGM.volume = AudioManager.manager.bgmVol;
        }
        else {
            if (PlayerPrefs.GetInt("MusicEnabled") == 1) {
                PlayerPrefs.SetInt("MusicEnabled", 0);
                musicSettingsText.text = "Music: Off";
                AudioManager.manager.BGM.volume = 0;
            }
            else {
                PlayerPrefs.SetInt("MusicEnabled", 1);
                musicSettingsText.text = "Music: On";
                AudioManager.manager.BGM.volume = AudioManager.manager.bgmVol;
            }
        }
    }

    /// <summary>
    /// Switches between borderless full-screen window and windowed mode; a missing key gives
    /// fullscreen, matching the default set in Awake.
    /// </summary>
    public void toggleWindowMode() {
        if (!PlayerPrefs.HasKey("IsFullscreen")) {
            PlayerPrefs.SetInt("IsFullscreen", 1);
            windowModeSettingsText.text = "Mode: Fullscreen";
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
        }
        else {
            if (PlayerPrefs.GetInt("IsFullscreen") == 1) {
                PlayerPrefs.SetInt("IsFullscreen", 0);
                windowModeSettingsText.text = "Mode: Windowed";
                Screen.fullScreenMode = FullScreenMode.Windowed;
            }
            else {
                PlayerPrefs.SetInt("IsFullscreen", 1);
                windowModeSettingsText.text = "Mode: Fullscreen";
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            }
        }
    }

    /// <summary>
    /// Saves settings from the live state instead of the stored keys: any listener or BGM volume
    /// above 0 counts as enabled, and every mode except Windowed, ExclusiveFullScreen included, is
    /// stored as fullscreen.
    /// </summary>
    public void quitGame() {
        if (AudioListener.volume > 0) {
            PlayerPrefs.SetInt("AudioEnabled", 1);
        } else {
            PlayerPrefs.SetInt("AudioEnabled", 0);
        }
        if (AudioManager.manager.BGM.volume > 0) {
            PlayerPrefs.SetInt("MusicEnabled", 1);
        } else {
            PlayerPrefs.SetInt("MusicEnabled", 0);
        }
        if (Screen.fullScreenMode == FullScreenMode.Windowed) {
            PlayerPrefs.SetInt("IsFullscreen", 0);
        } else {
            PlayerPrefs.SetInt("IsFullscreen", 1);
        }
        Application.Quit();
    }

    public void deleteProgress()
    {
        // Only progress is removed; the settings keys and resX/resY remain.
        PlayerPrefs.DeleteKey("UnlockedLevel");
        PlayerPrefs.DeleteKey("CompletedLevel");
        // Per-level best counts are keyed by the TextAsset's name: a level asset named X uses
        // BestModCount_X, BestCableCount_X and BestRUCount_X.
        foreach(TextAsset level in levelManagerPrefab.levelSequence)
        {
            PlayerPrefs.DeleteKey("BestModCount_" + level.name);
            PlayerPrefs.DeleteKey("BestCableCount_" + level.name);
            PlayerPrefs.DeleteKey("BestRUCount_" + level.name);
        }
       
        // Keys with the default suffix are cleared as well, whatever levelSequence contains.
        PlayerPrefs.DeleteKey("BestModCount_default");
        PlayerPrefs.DeleteKey("BestCableCount_default");
        PlayerPrefs.DeleteKey("BestRUCount_default");

        // Inactive buttons are included, so every button shows the cleared state.
        foreach(LevelSelectButton button in levelList.transform.GetComponentsInChildren<LevelSelectButton>(true)) {
            button.init();
        }
    }

    public void playLevel() {
        // Uses the same hand-off as startNewGame, but with the selected level and build index 1.
        LevelManager.signalFileToLoad = selectedSignalFile;
        SceneManager.LoadScene(1);

    }
    public void toggleResolution() {
        // index stays 0 when the current size is not a preset, so the smallest supported preset is
        // picked.
        int index = 0;
        for (int i=0; i<resolutions.Count; i++) {
            if(getCurrResolution().width == resolutions[i].width) {
                if (getCurrResolution().height == resolutions[i].height) {
                    // Moves to the next preset and wraps at the end: with all eight kept,
                    // 3840x2160 at i=7 gives 8, which resets to 0, that is 960x540.
                    index = i + 1;
                    if(index >= resolutions.Count) {
                        index = 0;
                    }
                    break;
                }
            }
        }
        Debug.Log("attempted Res: " + resolutions[index].width + "x" + resolutions[index].height);
        Screen.SetResolution(resolutions[index].width, resolutions[index].height, Screen.fullScreenMode);

        // Starts the frame count that makes Update save and display the resulting size.
        resSwitched = 0;

    }

    //get the resolution, which will be different from Screen.currentResolution when in windowed or borderless mode
    public Resolution getCurrResolution() {
        Resolution tempResolution;
        // Outside exclusive full screen this uses the window's own size, since Screen.currentResolution
        // gives the display's.
        if (Screen.fullScreenMode!= FullScreenMode.ExclusiveFullScreen) {
            tempResolution = new Resolution();
            tempResolution.width = Screen.width;
            tempResolution.height = Screen.height;
            return tempResolution;
        }
        else {
            // In exclusive full screen the display mode and the game's size are the same, so the
            // display mode is returned.
            return Screen.currentResolution;
        }
    }

    public void unlockAllLevels()
    {
        PlayerPrefs.SetInt("UnlockedLevel", 100);
        PlayerPrefs.SetInt("CompletedLevel", 100);
        // Without the true argument only buttons on active objects are found, unlike the F11 path
        // in Update.
        foreach(LevelSelectButton button in levelList.transform.GetComponentsInChildren<LevelSelectButton>()) {
            button.init();
        }
        // Opens the level-select panel so the unlocked levels are visible.
        showLevelSelectMenu();
    }
}
