/*
 * In-level pause menu. showPauseMenu pauses LevelManager playback if it is playing, refreshes the
 * three setting labels from PlayerPrefs, opens on the root panel and lowers the music to a quarter
 * of bgmVol. hidePauseMenu hides the menu and restores full music volume. While the menu is open,
 * toggleMusic uses the quarter volume so the lowered level holds. The show methods keep one of
 * seven panels visible, and the leave actions load a scene by build index, with replayLevel
 * reloading the active scene on the current level.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

public class PauseMenu : MonoBehaviour {
    public GameObject rootMenu;
    public GameObject instructionsMenu;
    public GameObject settingsMenu;
    public GameObject creditsMenu;
    public GameObject quitGameMenu;
    public GameObject returnToMainMenuMenu;
    public GameObject restartMenu;

    // Settings stuff
    public TextMeshProUGUI audioSettingsText;
    public TextMeshProUGUI musicSettingsText;
    public TextMeshProUGUI windowModeSettingsText;

    void Awake() {

    }

    public void showPauseMenu() {
        // Only a playing level is paused; hidePauseMenu does not resume it.
        if(LevelManager.manager.playbackState == PlaybackState.playing) {
            LevelManager.manager.pausePlayback();
        }
        // Set setting label text.
        if (!PlayerPrefs.HasKey("MusicEnabled")) {
            // A missing key is created as 1, matching MainMenu's defaults. Unlike MainMenu.Awake,
            // only the labels are refreshed here; volume and screen mode are not applied.
            PlayerPrefs.SetInt("MusicEnabled", 1);
            musicSettingsText.text = "Music: On";
        }
        else {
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
            }
        }


        if (!PlayerPrefs.HasKey("IsFullscreen")) {
            PlayerPrefs.SetInt("IsFullscreen", 1);
            windowModeSettingsText.text = "Mode: Fullscreen";
        }
        else {
            if (PlayerPrefs.GetInt("IsFullscreen") == 1) {
                windowModeSettingsText.text = "Mode: Fullscreen";
            }
            else {
                windowModeSettingsText.text = "Mode: Windowed";
            }
        }

        // The menu is activated and then set to the root panel, so it always opens there,
        // whichever panel was shown last.
        gameObject.SetActive(true);
        showRootMenu();
        // Music is lowered only when it is enabled, and with music off the BGM volume is left as
        // it is; a bgmVol of 0.8, for example, gives 0.2 while paused. The method also sets
        // AudioManager's fadedIn flag.
        if (PlayerPrefs.GetInt("MusicEnabled") == 1) {
            AudioManager.manager.BGM.volume = AudioManager.manager.bgmVol / 4.0f;
            AudioManager.manager.fadedIn = true;
        }
    }

    public void hidePauseMenu() {
        gameObject.SetActive(false);
        // Restores bgmVol only when music is enabled, so music turned off in the pause settings
        // stays silent after closing.
        if (PlayerPrefs.GetInt("MusicEnabled") == 1) {
            AudioManager.manager.BGM.volume = AudioManager.manager.bgmVol;
        }
    }

    // Update is called once per frame
    void Update() {
        
        
    }

    void OnEnable() {
    }

    /// <summary>
    /// Each show method activates one of the seven panels and deactivates the other six.
    /// </summary>
    public void showRootMenu() {
        rootMenu.SetActive(true);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(false);
        returnToMainMenuMenu.SetActive(false);
        restartMenu.SetActive(false);
    }

    public void showInstructionsMenu() {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(true);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(false);
        returnToMainMenuMenu.SetActive(false);
        restartMenu.SetActive(false);
    }

    public void showSettingsMenu() {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(true);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(false);
        returnToMainMenuMenu.SetActive(false);
        restartMenu.SetActive(false);
    }

    public void showCreditsMenu() {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(true);
        quitGameMenu.SetActive(false);
        returnToMainMenuMenu.SetActive(false);
        restartMenu.SetActive(false);
    }

    public void showQuitGameMenu() {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(true);
        returnToMainMenuMenu.SetActive(false);
        restartMenu.SetActive(false);
    }

    public void showReturnToMainMenuMenu() {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(false);
        returnToMainMenuMenu.SetActive(true);
        restartMenu.SetActive(false);
    }

    public void showRestartMenu() {
        rootMenu.SetActive(false);
        instructionsMenu.SetActive(false);
        settingsMenu.SetActive(false);
        creditsMenu.SetActive(false);
        quitGameMenu.SetActive(false);
        returnToMainMenuMenu.SetActive(false);
        restartMenu.SetActive(true);
    }

    /// <summary>
    /// Flips the saved audio flag and the listener volume between 1 and 0; a missing key counts as
    /// off, so the first call turns audio on.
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
    /// Works like MainMenu.toggleMusic, but turning music on uses bgmVol / 4 because the menu is
    /// open and the music is lowered; hidePauseMenu later restores the full value.
    /// </summary>
    public void toggleMusic() {
        if (!PlayerPrefs.HasKey("MusicEnabled")) {
            PlayerPrefs.SetInt("MusicEnabled", 1);
            musicSettingsText.text = "Music: On";
            AudioManager.manager.BGM.volume = AudioManager.manager.bgmVol / 4.0f;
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
                AudioManager.manager.BGM.volume = AudioManager.manager.bgmVol / 4.0f;
            }
        }
    }

    /// <summary>
    /// Switches between borderless full-screen window and windowed mode and saves the choice at
    /// once.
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
    /// Stores settings from live values: any volume above 0 counts as enabled, and every mode
    /// except Windowed is saved as fullscreen. While paused, a lowered BGM volume above 0 still
    /// counts as on.
    /// </summary>
    public void quitGame() {
        if(AudioListener.volume > 0) {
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

    public void quitToMainMenu() {
        // Leaves the level by loading the scene at build index 3.
        SceneManager.LoadScene(3);
    }

    public void replayLevel() {
        // Copies the running level's file into the static field so the reloaded scene loads the
        // same level.
        LevelManager.signalFileToLoad = LevelManager.manager.signalFile;
        // Reloads whichever scene is active by its own build index rather than a fixed one.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
