/*
 * Shows or hides a window for clearing the rack, and passes cable and module deletion on to the
 * level manager. Opening the window and both deletions act only while playback is stopped.
 */
using UnityEngine;

public class ClearRackWindow : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void showWindow() {
        // In any other playback state the call does nothing, so the window stays hidden.
        if (LevelManager.manager.playbackState== PlaybackState.stopped) { 
            gameObject.SetActive(true);
        }
    }

    public void hideWindow()
    {
        gameObject.SetActive(false);
    }

    public void deleteAllCables() {
        // The same stopped check is repeated here, so a window that is already open cannot clear
        // anything once playback has started.
        if (LevelManager.manager.playbackState == PlaybackState.stopped) {
            LevelManager.manager.deleteAllCables();
        }
    }

    public void deleteAllModules() {
        if (LevelManager.manager.playbackState == PlaybackState.stopped)
        {
            LevelManager.manager.deleteAllModules();
        }
    }
}
