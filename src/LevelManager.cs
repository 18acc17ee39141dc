/*
 * Runs one puzzle level. Awake picks a level text asset and parses it into par counts, brief and
 * story text, fixed blank modules for each rack row, a module catalog, and the signal lists handed
 * to the final output and input modules. While playing, each frame Update advances a tick timer
 * and calls every module's behaviour. The timestep moves on only once stabilityCtr reaches
 * stabilityThreshold with no resetStabilityCtr call in between; after the last timestep the level
 * is verified. While stopped, Update creates, moves and drops patch cables through raycasts
 * against jacks. The static manager exposes this instance, static signalFileToLoad carries the
 * chosen level across scene reloads, and PlayerPrefs keep progress and best counts.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;
using Vector2 = UnityEngine.Vector2;

/*
 *  This script is the main game script that is attached to a GameManager object.
 *  This script handles the overall flow of the game.
 *  This scripts handles the simulation and the creation of patch cables as well as the rack management.
 *  Implement level sequences.
 *  Function for storing rail gameobjects for elastic slots.
 *  
 *  Date of Creation: 29/09/2021
 */

public enum PlaybackState
{
    /// <summary>
    /// In the stopped state Update lets the player edit patch cables and startPlayback resets the
    /// timestep counter; paused keeps module state and only flashes the pause indicator when a jack
    /// is clicked; playing runs ticks.
    /// </summary>
    stopped,
    playing,
    paused
}

/// <summary>
/// Only one instance is expected per scene, since Awake overwrites the static manager field with
/// itself and parses the level into the scene's rack rows and final modules.
/// </summary>
public class LevelManager : MonoBehaviour
{
    // Private Fields
    [SerializeField]
    public List<RackRow> rackRows = new List<RackRow>(); // Stores all the rack rows in the sequence they appear in the scene
    /// <summary>
    /// Colours for new cables: a random entry when colorIndex is negative, otherwise the entry at
    /// colorIndex.
    /// </summary>
    [SerializeField]
    public List<Color> cableColors = new List<Color>(); // Used for color changing patch cables

    /// <summary>
    /// -1 means random cable colours; onSetColor sets it to an index into cableColors, which must
    /// be within range for the overlay and new cables.
    /// </summary>
    private int colorIndex = -1;
    /// <summary>
    /// Parent that holds inactive rail objects; storeRailObject adds to it and getRailObject takes
    /// its first child.
    /// </summary>
    public GameObject railObjPool; // Object pool for storing rail gameobjects
    /// <summary>
    /// Every cable created in Update is added here at once, so its count is the cable total at
    /// completion and also scales the instability limit in resetStabilityCtr.
    /// </summary>
    private List<PatchCable> patchCables = new List<PatchCable>(); // Stores all the patch cables in the scene
    /// <summary>
    /// Non-null while the player drags a cable end; the stopped branch of Update moves it to the
    /// mouse each frame and the release handling connects or destroys it.
    /// </summary>
    public PatchCableEnd currHeldPatchCableEnd = null; // Currently held patch cable end
    /// <summary>
    /// Set to the jack an end was pulled from, and cleared whenever the held end is connected,
    /// destroyed, or a fresh cable is made.
    /// </summary>
    public Jack prevConnectedJack;
    public GameObject patchCablePrefab; // Patch cable ends instantiated from this prefab
    public Canvas rackCanvas;
    public Canvas uiCanvas;
    public Button colorSelectorButton;
    public Image colorSelectorButtonOverlay;
    public RectTransform highlighter1;
    public RectTransform highlighter2;
    public RectTransform targetHighlight1;
    public RectTransform targetHighlight2;

    /// <summary>
    /// Update reads cablesLocked to ignore cable clicks and releases; rackLocked and controlsLocked
    /// are only set through onRackLocked and onControlsLocked and are not read in this class.
    /// </summary>
    public bool rackLocked = false;
    public bool cablesLocked = false;
    public bool controlsLocked = false;

    /// <summary>
    /// Set by onCompleteLevel; once true, start, resume and pause return at once and the stopped
    /// branch ignores mouse cable edits.
    /// </summary>
    public bool levelCompleted = false;

    // Simulation
    public PlaybackState playbackState;
    /// <summary>
    /// Counts completed timesteps since the last start; compared against the longer of the output
    /// and expected signal lengths to end the run.
    /// </summary>
    public int timestepCounter = 0;
    /// <summary>
    /// Accumulates frame time until it reaches tickTime, then is reset to zero, so leftover time is
    /// dropped and at most one tick runs per frame.
    /// </summary>
    public float tickTimer = 0f;
    /// <summary>
    /// Assigned only from standardTickTime or ffwTickTime, which is why Update can compare it with
    /// ffwTickTime exactly to disable the fast-forward button.
    /// </summary>
    public float tickTime = 0.25f; // How much time needs to elapse before a new timestep begins
    public const float ffwTickTime = 0.1f;
    public const float standardTickTime = 0.25f;
    /// <summary>
    /// Counts ticks within the current timestep; reset to zero each time the timestep advances.
    /// </summary>
    public int updateCount = 0;
    /// <summary>
    /// With a threshold of 1 a tick advances the timestep unless a module's updateState calls
    /// resetStabilityCtr during that tick, which drops stabilityCtr back to zero and forces another
    /// tick.
    /// </summary>
    private int stabilityThreshold = 1; // How much times Update() is called during a certain timestep
    private int stabilityCtr = 0; // Counter to check how much times Update() is called during a certain timestep
    /// <summary>
    /// Counts resetStabilityCtr calls since the last timestep advance; reaching ten times the cable
    /// count (at least 10) shows the unstable indicator.
    /// </summary>
    private int stabilityResetCtr = 0;
    public FinalInputModule finalInputModule;
    public FinalOutputModule finalOutputModule;
    /// <summary>
    /// The three par values default to 100 and are replaced by the first three numbers of the
    /// signal file; onCompleteLevel passes them to the completion window.
    /// </summary>
    private int cableCountPar = 100;
    private int modCountPar = 100;
    private int ruCountPar = 100;

    // UI
    public TextMeshProUGUI levelNameText;
    public TextMeshProUGUI puzzleBriefText;
    public TextMeshProUGUI puzzleBriefText2;
    public TextMeshProUGUI storyIntroText;
    public TextMeshProUGUI storyOutroText;
    public GameObject sendWaveformGraphPrefab;
    public GameObject receiveWaveformGraphPrefab;
    public GameObject waveformGraphParent;
    public GameObject blankPrefab;
    public GameObject textBlankPrefab;
    public GameObject briefBlankPrefab;
    /// <summary>
    /// The level currently loaded; its position in levelSequence decides unlock, completion and
    /// next or previous level.
    /// </summary>
    public TextAsset signalFile; // The input file with all the input/output signals
    /// <summary>
    /// Static, so a value set before SceneManager.LoadScene is still present when Awake runs in the
    /// reloaded scene.
    /// </summary>
    public static TextAsset signalFileToLoad; // The signal file to load on start
    public TextAsset debugPuzzle; // The debug puzzle input file
    [SerializeField]
    public List<TextAsset> levelSequence = new List<TextAsset>(); // List of level signal files in sequence
    public GameObject levelCompleteWindow; // The level complete window, which pops up when the level has been completed
    public TextMeshProUGUI playBtnText;
    public Image playIcon;
    public Image resumeIcon;
    public Image pauseIcon;
    [SerializeField]
    public List<RawImage> busboardPowerLines = new List<RawImage>();
    public TextMeshProUGUI unstableIndicator;
    public TextMeshProUGUI clickDragIndicator;
    /// <summary>
    /// Counts time since the click-drag hint was shown; Update hides it after 3 seconds.
    /// </summary>
    private float clickDragIndicatorTimer = 0f;
    public TextMeshProUGUI pauseIndicator;
    /// <summary>
    /// Same 3 second auto-hide timer for the pause indicator.
    /// </summary>
    private float pauseIndicatorTimer = 0f;
    public PanelToggle panelButton;

    public GameObject moduleCatalog; // Parent of all the module catalog items
    public GameObject moduleCatalogItemPrefab; // Prefab for module catalog items

    public PauseMenu pauseMenu;
    
    // Buttons
    public Button playButton;
    public Button ffwButton;
    public Button stopButton;
    
    /// <summary>
    /// Chooses the level in this order: the debug puzzle if requested, a level passed in
    /// signalFileToLoad, else the inspector signalFile, else the first entry of levelSequence. Then
    /// it parses the file and records unlock progress.
    /// </summary>
    private void Awake()
    {
        if(signalFileToLoad == debugPuzzle) // If we are loading the debug puzzle, then bypass the level progression system
        {
            // If debugPuzzle is unassigned and signalFileToLoad is null, this branch matches first
            // and assigns null, which the fallback after the branches then replaces.
            signalFile = debugPuzzle;
        }
        else if(signalFileToLoad == null) // Default behavior
        {
            if(signalFile == null)
            {
                signalFile = levelSequence[0];
            }
        }
        else // Used for the level progression system
        {
            signalFile = signalFileToLoad;
        }

        // Set before parsing so that code reached during parsing can already use the manager
        // field.
        manager = this;
        // Final fallback so parsing runs with some level even when every earlier choice produced
        // nothing.
        if (!signalFile) signalFile = levelSequence[0];
        if (signalFile) parseSignalFile(); // Parse level signal input file

        // Level completion
        for(int i = 0; i < levelSequence.Count; i++)
        {
            // Raises the stored unlocked index to this level's index but never lowers it: at index
            // 3 with 1 stored, 3 is written; replaying index 2 later keeps 3. GetInt returns 0 for
            // a missing key, so index 0 writes nothing.
            if (levelSequence[i] == signalFile)
            {
                if (PlayerPrefs.GetInt("UnlockedLevel") < i)
                {
                    PlayerPrefs.SetInt("UnlockedLevel", i);
                }
                break;
            }
        }

        // Cable color selector default
        if(colorIndex < 0) colorSelectorButtonOverlay.color = Color.white; // No routing paradigm
        else colorSelectorButtonOverlay.color = cableColors[colorIndex]; // Routing paradigm
        // The overlay keeps the selected hue at half alpha; colorIndex is still -1 during Awake,
        // so it starts white.
        Color col = colorSelectorButtonOverlay.color;
        col.a = 0.5f;
        colorSelectorButtonOverlay.color = col;

        // RackRows are currently populated using the inspector
    }

    // A singleton
    public static LevelManager manager;

    /// <summary>
    /// Each frame: Escape toggles the pause menu, timed indicators expire, debug keys are checked,
    /// then one of three branches runs for playing, stopped or paused.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Toggles the menu by its active state; the click sound plays in both cases.
            if (!pauseMenu.gameObject.activeSelf)
            {
                pauseMenu.showPauseMenu();
            }
            else
            {
                pauseMenu.hidePauseMenu();
            }
            AudioManager.manager.playButtonPress(0);
        }

        // The pause indicator and click-drag hint each hide themselves 3 seconds after becoming
        // active, and their timers restart at zero.
        if (pauseIndicator.gameObject.activeSelf)
        {
            pauseIndicatorTimer += Time.deltaTime;
            if(pauseIndicatorTimer >= 3f)
            {
                pauseIndicatorTimer = 0f;
                pauseIndicator.gameObject.SetActive(false);
            }
        }

        if (clickDragIndicator.gameObject.activeSelf)
        {
            clickDragIndicatorTimer += Time.deltaTime;
            if(clickDragIndicatorTimer >= 3f)
            {
                clickDragIndicatorTimer = 0f;
                clickDragIndicator.gameObject.SetActive(false);
            }
        }
        
        // Debug controls (for testing)
        if (Input.GetKeyDown(KeyCode.F9))
        {
            // F9 completes the level at once, F8 reloads with the previous level, F10 reloads with
            // the debug puzzle.
            onCompleteLevel();
        }
        else if (Input.GetKeyDown(KeyCode.F8))
        {
            loadPrevScene();
        }
        else if (Input.GetKeyDown(KeyCode.F10))
        {
            loadDebugScene();
        }

        if (playbackState == PlaybackState.playing)
        {
            // Scrolls the power line texture at a speed scaled by 1/tickTime and pulses alpha
            // between 0.2 and 0.55: at 0.25 s ticks the UV moves 0.2 per second, at 0.1 s ticks
            // 0.5 per second.
            foreach(RawImage busboardPowerLine in busboardPowerLines)
            {
                Rect uvs = busboardPowerLine.uvRect;
                uvs.x += Time.deltaTime * (1f / tickTime) * 0.05f;
                busboardPowerLine.uvRect = uvs;

                Color color = busboardPowerLine.color;
                color.a = 0.2f + 0.35f * Mathf.Abs(Mathf.Sin(Time.time));
                busboardPowerLine.color = color;
            }

            // Fast-forward is disabled only while already at fast-forward speed; play and stop
            // stay usable while running.
            if (tickTime == ffwTickTime) ffwButton.interactable = false;
            else ffwButton.interactable = true;
            playButton.interactable = true;
            stopButton.interactable = true;
            
            tickTimer += Time.deltaTime;
            if (tickTimer >= tickTime)
            {
                tickTimer = 0f;
                // Incremented before modules update, so the check after the loop sees 1 unless
                // some updateState call reset it to 0 during this tick.
                stabilityCtr++;
                foreach (RackRow rackRow in rackRows)
                {
                    // Every module behaviour in every rack row gets updateState on each tick,
                    // whether or not the timestep then advances.
                    ModuleInterfacingHandler[] modules = rackRow.GetComponentsInChildren<ModuleInterfacingHandler>();
                    foreach (ModuleInterfacingHandler module in modules)
                    {
                        if (module.moduleBehaviour)
                        {
                            module.moduleBehaviour.updateState();
                        }
                    }
                }
                ++updateCount;
                // Reaching the threshold means the tick passed without a reset, so the timestep
                // advances and the instability tracking and indicator are cleared.
                if(stabilityCtr >= stabilityThreshold) // Make sure all patch cables are stable before proceeding to next timestep
                {
                    ++timestepCounter;
                    stabilityCtr = 0;
                    stabilityResetCtr = 0;
                    if(unstableIndicator) unstableIndicator.gameObject.SetActive(false);

                    // Proceed to next timestep
                    updateCount = 0;
                    // Also need to check if we have completed the final timestep - we need to change the state to "stopped" to reset the simulation
                    if (timestepCounter < Mathf.Max(finalOutputModule.outputLength, finalInputModule.expectedSignalLength))
                    {
                        // Example: an output length of 8 and an expected length of 10 give a limit
                        // of 10; onNextTimeStep runs for counters 1 to 9, and at 10 the run stops
                        // and is verified.
                        foreach (RackRow rackRow in rackRows)
                        {
                            ModuleInterfacingHandler[] modules = rackRow.GetComponentsInChildren<ModuleInterfacingHandler>();
                            foreach (ModuleInterfacingHandler module in modules)
                            {
                                if (module.moduleBehaviour)
                                {
                                    module.moduleBehaviour.onNextTimeStep();
                                   
                                }                                
                            }
                        }
                    }
                    else // Done looping through the timesteps
                    {                        
                        // Playback is stopped before verifying, so modules have already had
                        // onStopPlayback and resetIOState by the time verifySolution runs;
                        // stopping from the playing state does not clear the final input history.
                        stopPlayback();
                        
                        // Check if solution has been verified
                        if(finalInputModule.verifySolution())
                        {
                            onCompleteLevel();
                        }                        
                    }
                }
            }
            
        }

        if(playbackState == PlaybackState.stopped)
        {
            foreach (RawImage busboardPowerLine in busboardPowerLines)
            {
                Color color = busboardPowerLine.color;
                if(color.a > 0)
                {
                    // Fades the power lines at 2 alpha per second once stopped; a full 0.55 alpha
                    // is gone in about 0.28 s, and the last step may leave alpha slightly below
                    // zero.
                    color.a -= Time.deltaTime * 2;
                }
                busboardPowerLine.color = color;
            }

            ffwButton.interactable = true;
            playButton.interactable = true;
            stopButton.interactable = false;
            
            // The held end is placed at the raw screen mouse position each frame.
            if (currHeldPatchCableEnd)
            {
                currHeldPatchCableEnd.transform.position = Input.mousePosition; // Patch cable defaults to mouse
            }

            // Each highlighter copies its target's position and size, growing 1.5 times for jacks
            // and cable ends; a null target hides it.
            if (targetHighlight1)
            {
                highlighter1.gameObject.SetActive(true);
                if (targetHighlight1.GetComponent<Jack>() || targetHighlight1.GetComponent<PatchCableEnd>()) highlighter1.sizeDelta = targetHighlight1.sizeDelta * 1.5f;
                else highlighter1.sizeDelta = targetHighlight1.sizeDelta;
                highlighter1.position = targetHighlight1.position;
            }
            else highlighter1.gameObject.SetActive(false);

            if (targetHighlight2)
            {
                highlighter2.gameObject.SetActive(true);
                if (targetHighlight2.GetComponent<Jack>() || targetHighlight2.GetComponent<PatchCableEnd>()) highlighter2.sizeDelta = targetHighlight2.sizeDelta * 1.5f;
                else highlighter2.sizeDelta = targetHighlight2.sizeDelta;
                highlighter2.position = targetHighlight2.position;
            }
            else highlighter2.gameObject.SetActive(false);
            
            
            // After completion no cable can be created, moved or deleted with the mouse.
            if (!levelCompleted)
            {
                // Holding the right button destroys the held cable, and it takes priority over any
                // left click in that frame.
                if (Input.GetMouseButton(1)) // Destroy cables on right click
                {
                    if (currHeldPatchCableEnd)
                    {
                        
                        currHeldPatchCableEnd.destroyCable();
                        
                    }
                    
                }
                else if (Input.GetMouseButtonDown(0) && !cablesLocked && !pauseMenu.gameObject.activeSelf) // Standard click interactions with patch cables
                {
                    // Determine what object we clicked on
                    Jack clickedObj = null;
                    // A zero-direction RaycastAll reports colliders under the cursor; the first
                    // hit carrying a Jack is used. The pause menu being open also blocks this
                    // click handling.
                    RaycastHit2D[] hits;
                    hits = Physics2D.RaycastAll(Input.mousePosition, Vector2.zero);

                    foreach (var hit in hits)
                    {
                        
                        if (hit.transform.GetComponent<Jack>() != null)
                        {
                            clickedObj = hit.transform.GetComponent<Jack>();
                            break;
                        }
                    }

                    // Handle click
                    if (currHeldPatchCableEnd == null) // Case 1: We are not dragging a patch cable
                    {
                        // With nothing held, an empty jack starts a new cable, and an occupied
                        // jack lets the player pull its end off; while an end is held, clicks do
                        // nothing here and the release decides.
                        if (clickedObj && clickedObj.patchEnd == null) // Clicking on an empty jack - create a new patch cable
                        {
                            // The cable is parented to the rack canvas and listed before its ends
                            // are checked.
                            GameObject newPatchCable = Instantiate(patchCablePrefab, rackCanvas.transform, false);
                            addPatchCableToList(newPatchCable.GetComponent<PatchCable>());

                            // Assemble the patch cable - we now have patchEnd1 and patchEnd2, but we need to set the position of patchEnd1, and then parent patchEnd1 and patchEnd2 to the jack and cursor respectively
                            PatchCableEnd patchEnd1 = null;
                            PatchCableEnd patchEnd2 = null;
                            
                            // Determine colour of patch cable
                            if(colorIndex < 0) // No "link-shaping" paradigm - randomly choose cable colour
                            {
                                // Random.Range with integers excludes the upper bound, so any of
                                // the cableColors entries can be picked.
                                newPatchCable.GetComponent<PatchCable>().setColour(cableColors[Random.Range(0, cableColors.Count)]);
                            }
                            else // Use color formed by "link-shaping" paradigm
                            {
                                newPatchCable.GetComponent<PatchCable>().setColour(cableColors[colorIndex]);
                            }

                            // Get the 2 patch cable ends
                            PatchCableEnd[] patchCableEnds = newPatchCable.transform.GetComponentsInChildren<PatchCableEnd>();
                            // The first two PatchCableEnd components found become end 1 and end 2;
                            // any others are ignored.
                            foreach (PatchCableEnd patchCableEnd in patchCableEnds)
                            {
                                if (patchEnd1 == null) patchEnd1 = patchCableEnd;
                                else if (patchEnd2 == null) patchEnd2 = patchCableEnd;
                            }
                            // Without two ends the new object is destroyed and Update returns,
                            // skipping the rest of this frame.
                            if (patchEnd1 == null || patchEnd2 == null)
                            {
                                Destroy(newPatchCable);
                                return;
                            }

                            AudioManager.manager.playJackConnect();                            
                            // End 1 is plugged into the clicked jack and end 2 becomes the held
                            // end that follows the mouse.
                            clickedObj.connect(patchEnd1);
                            
                            patchEnd1.updatePosition(); // Trigger an anchor position update
                            currHeldPatchCableEnd = patchEnd2; // Prepare to attach 2nd end of patch cable to cursor/mouse position (this is done in the next frame, not this one because the Jack needs to capture the click event first, in the case of connected patch cables)
                            currHeldPatchCableEnd.transform.position = Input.mousePosition;

                            // A new cable was not pulled from any jack, so there is no previous
                            // jack to remember.
                            prevConnectedJack = null;
                        }
                        else if (clickedObj != null) // Clicking on a jack with a patch cable
                        {
                            // The end is read from the jack before disconnect is called, so the
                            // reference is kept whatever disconnect does to the jack.
                            currHeldPatchCableEnd = clickedObj.patchEnd; // Prepare to attach patchend to mouse position 
                            prevConnectedJack = clickedObj;
                            clickedObj.disconnect();
                            
                            AudioManager.manager.playJackDisconnect();
                            currHeldPatchCableEnd.transform.position = Input.mousePosition;
                        }
                    }
                }
                else if (Input.GetMouseButtonUp(0) && !cablesLocked) // Standard release interactions with patch cables
                {
                    // Determine what object we clicked on
                    Jack clickedObj = null;
                    // The release uses the same first-jack-under-cursor test as the click.
                    RaycastHit2D[] hits;
                    hits = Physics2D.RaycastAll(Input.mousePosition, Vector2.zero);

                    foreach (var hit in hits)
                    {
                        
                        if (hit.transform.GetComponent<Jack>() != null)
                        {
                            clickedObj = hit.transform.GetComponent<Jack>();
                            break;
                        }
                    }

                    // Releases only matter while an end is held; otherwise the release is ignored.
                    if (currHeldPatchCableEnd != null)
                    {
                        
                        // Same functionality as IDropHandler
                        if (clickedObj == null) // We didn't release the mouse upon a jack - use boxcast inside of RectTransform of held patch cable end to check for overlaps with jacks
                        {
                            // If the cursor is not over a jack, a zero-distance box cast the size
                            // of the held end's rect looks for any overlapping jack, so a near
                            // miss still connects.
                            RaycastHit2D[] hits2;
                            hits2 = Physics2D.BoxCastAll(currHeldPatchCableEnd.GetComponent<RectTransform>().position, currHeldPatchCableEnd.GetComponent<RectTransform>().sizeDelta, 0f, Vector2.zero);
                            foreach (var hit in hits2)
                            {
                                if (hit.transform.GetComponent<Jack>() != null)
                                {
                                    clickedObj = hit.transform.GetComponent<Jack>();
                                    break;
                                }
                            }
                        }
                        

                        // Connects only to an empty jack whose connectionType differs from that of
                        // the jack holding the cable's other end; an equal type falls through to
                        // the last branch.
                        if (clickedObj && clickedObj.patchEnd == null && clickedObj.connection.connectionType != currHeldPatchCableEnd.otherEnd.patchPoint.connection.connectionType) // NEW - Cant connect send and receive jacks directly
                        {
                            
                            AudioManager.manager.playJackConnect();
                            
                            clickedObj.connect(currHeldPatchCableEnd);
                            currHeldPatchCableEnd = null;
                            prevConnectedJack = null;
                        }
                        else if (clickedObj == null) // Drop onto empty space - destroy the cable
                        {
                            // Dropping on empty space destroys the whole cable and plays the
                            // disconnect sound.
                            currHeldPatchCableEnd.destroyCable();
                            AudioManager.manager.playJackDisconnect();
                            prevConnectedJack = null;
                        }
                        else // If we are unable to connect, just destroy the patch cable
                        {
                            // An occupied jack or a jack with the same connection type also
                            // destroys the cable instead of leaving it loose.
                            currHeldPatchCableEnd.destroyCable();
                            AudioManager.manager.playJackDisconnect();
                            prevConnectedJack = null;
                        }
                    }
                }
            }
        }
        else if (playbackState == PlaybackState.paused) // Paused
        {
            // Paused power lines keep pulsing but no longer scroll, and all three playback buttons
            // stay usable.
            foreach (RawImage busboardPowerLine in busboardPowerLines)
            {
                Color color = busboardPowerLine.color;
                color.a = 0.2f + 0.35f * Mathf.Abs(Mathf.Sin(Time.time));
                busboardPowerLine.color = color;
            }

            ffwButton.interactable = true;
            playButton.interactable = true;
            stopButton.interactable = true;

            // Highlighters behave as in the stopped state so guidance stays visible while paused.
            if (targetHighlight1)
            {
                highlighter1.gameObject.SetActive(true);
                if (targetHighlight1.GetComponent<Jack>() || targetHighlight1.GetComponent<PatchCableEnd>()) highlighter1.sizeDelta = targetHighlight1.sizeDelta * 1.5f;
                else highlighter1.sizeDelta = targetHighlight1.sizeDelta;
                highlighter1.position = targetHighlight1.position;
            }
            else highlighter1.gameObject.SetActive(false);

            if (targetHighlight2)
            {
                highlighter2.gameObject.SetActive(true);
                if (targetHighlight2.GetComponent<Jack>() || targetHighlight2.GetComponent<PatchCableEnd>()) highlighter2.sizeDelta = targetHighlight2.sizeDelta * 1.5f;
                else highlighter2.sizeDelta = targetHighlight2.sizeDelta;
                highlighter2.position = targetHighlight2.position;
            }
            else highlighter2.gameObject.SetActive(false);

            // Pause text flash
            if (Input.GetMouseButtonDown(0) && !cablesLocked) // Standard click interactions with patch cables
            {
                // Determine what object we clicked on
                Jack clickedObj = null;
                // Cable edits are not allowed while paused; clicking a jack shows the pause
                // indicator, which hides again after 3 seconds.
                RaycastHit2D[] hits;
                hits = Physics2D.RaycastAll(Input.mousePosition, Vector2.zero);

                foreach (var hit in hits)
                {
                    if (hit.transform.GetComponent<Jack>() != null)
                    {
                        clickedObj = hit.transform.GetComponent<Jack>();
                        break;
                    }
                }

                if(clickedObj != null)
                {
                    pauseIndicator.gameObject.SetActive(true);
                }
            }
        }
    }

    // completes the level, displaying the level completion window and enabling access to the next level
    public void onCompleteLevel()
    {
        // Records completion, compares this run's module, rack unit and cable counts with the
        // stored bests, then shows the completion window and plays the jingle.
        Debug.Log("Level Complete!");

        // Level completion
        for (int i = 0; i < levelSequence.Count; i++)
        {
            // Raises the stored completed index the same way Awake raises the unlocked index; it
            // is never lowered.
            if (levelSequence[i] == signalFile)
            {
                if (PlayerPrefs.GetInt("CompletedLevel") < i)
                {
                    PlayerPrefs.SetInt("CompletedLevel", i);
                }
                break;
            }
        }

        // Set first so that cable edits and further playback are blocked from this frame on.
        levelCompleted = true;

        // Cable count comes from the cable list; module and rack unit counts come from the rack
        // rows.
        int modsUsed = getNoOfModulesUsed();
        int cablesUsed = patchCables.Count;
        int ruUsed = getNoOfRUUsed();
        int prevModsUsed = -1;
        int prevCablesUsed = -1;
        int prevRUUsed = -1;
        bool newModBest = false;
        bool newCableBest = false;
        bool newRUBest = false;
        // Bests are kept per level name, or "default" without a file, and lower is better.
        // Example: stored 5 modules, now 4, so 4 is saved, newModBest is true and the window gets
        // 5 as previous; with no key, the count is saved and previous stays -1.
        if (PlayerPrefs.HasKey("BestModCount_" + (signalFile ? signalFile.name : "default")))
        {
            prevModsUsed = PlayerPrefs.GetInt("BestModCount_" + (signalFile ? signalFile.name : "default"));
            if (prevModsUsed > modsUsed || prevModsUsed == -1)
            {
                // Overwrite
                newModBest = true;
                PlayerPrefs.SetInt("BestModCount_" + (signalFile ? signalFile.name : "default"), modsUsed);
            }
        }
        else
        {
            PlayerPrefs.SetInt("BestModCount_" + (signalFile ? signalFile.name : "default"), modsUsed);
            newModBest = true;
        }

        if (PlayerPrefs.HasKey("BestCableCount_" + (signalFile ? signalFile.name : "default")))
        {
            prevCablesUsed = PlayerPrefs.GetInt("BestCableCount_" + (signalFile ? signalFile.name : "default"));
            if (prevCablesUsed > cablesUsed || prevCablesUsed == -1)
            {
                newCableBest = true;
                PlayerPrefs.SetInt("BestCableCount_" + (signalFile ? signalFile.name : "default"), cablesUsed);
            }
        }
        else
        {
            newCableBest = true;
            PlayerPrefs.SetInt("BestCableCount_" + (signalFile ? signalFile.name : "default"), cablesUsed);
        }

        if (PlayerPrefs.HasKey("BestRUCount_" + (signalFile ? signalFile.name : "default")))
        {
            prevRUUsed = PlayerPrefs.GetInt("BestRUCount_" + (signalFile ? signalFile.name : "default"));
            if (prevRUUsed > ruUsed || prevRUUsed == -1)
            {
                newRUBest = true;
                PlayerPrefs.SetInt("BestRUCount_" + (signalFile ? signalFile.name : "default"), ruUsed);
            }
        }
        else
        {
            newRUBest = true;
            PlayerPrefs.SetInt("BestRUCount_" + (signalFile ? signalFile.name : "default"), ruUsed);
        }

        // Display level completion window
        if(levelCompleteWindow)
        {
            // The window receives current counts, previous bests (-1 if none), best flags and
            // pars, and is activated before its animation starts.
            LevelCompleteWindow window = levelCompleteWindow.GetComponent<LevelCompleteWindow>();
            window.updateStats(modsUsed, ruUsed, cablesUsed, prevModsUsed, prevRUUsed, prevCablesUsed, newModBest, newRUBest, newCableBest, modCountPar, ruCountPar, cableCountPar);
            levelCompleteWindow.SetActive(true);

            window.beginAnimation();            
        }

        AudioManager.manager.playVictoryJingle();
    }

    /// <summary>
    /// Sums the player-used rack units reported by each rack row.
    /// </summary>
    public int getNoOfRUUsed()
    {
        int noOfRUs = 0;
        foreach (RackRow rackRow in rackRows)
        {
            noOfRUs += rackRow.getPlayerUsedRackUnits();
        }

        return noOfRUs;
    }

    /// <summary>
    /// Counts only modules that are not rails and are deletable, so the locked blanks placed by
    /// parseSignalFile are excluded.
    /// </summary>
    public int getNoOfModulesUsed()
    {
        int noOfModules = 0;
        foreach (RackRow rackRow in rackRows)
        {
            ModuleInterfacingHandler[] modules = rackRow.GetComponentsInChildren<ModuleInterfacingHandler>();
            foreach (ModuleInterfacingHandler module in modules)
            {
                if (!module.isRail && module.deletable) ++noOfModules;
            }
        }

        return noOfModules;
    }

    // Start running the simulation
    public void startPlayback()
    {
        // No restart once the level is completed.
        if (levelCompleted) return;

        // Power lines are shown on every call; the stopped branch of Update fades them out again
        // later.
        foreach (RawImage busboardPowerLine in busboardPowerLines)
        {
            busboardPowerLine.gameObject.SetActive(true);
      
        }

        AudioManager.manager.onStartPlayback();

        // The button shows PAUSE and the pause icon on every call, even when the state is left
        // unchanged.
        if (playBtnText) playBtnText.text = "PAUSE";
        if (pauseIcon) pauseIcon.gameObject.SetActive(true);
        if (playIcon) playIcon.gameObject.SetActive(false);
        if (resumeIcon) resumeIcon.gameObject.SetActive(false);

        // Leave current playback unchanged if we are already playing or already paused
        if (playbackState == PlaybackState.stopped)
        {
            // Only a start from stopped resets timestepCounter and calls onStartPlayback on
            // modules; tickTimer keeps whatever it held from the last run.
            playbackState = PlaybackState.playing;
            timestepCounter = 0;
            foreach (RackRow rackRow in rackRows)
            {
                ModuleInterfacingHandler[] modules = rackRow.GetComponentsInChildren<ModuleInterfacingHandler>();
                foreach (ModuleInterfacingHandler module in modules)
                {
                    if (module.moduleBehaviour)
                    {
                        module.moduleBehaviour.onStartPlayback();
                    }
                }
            }
        }        
    }

    public void setTickTimeToStandard() // Standard
    {
        // Standard speed is one tick every 0.25 s.
        tickTime = standardTickTime;
    }

    public void setTickTimetoFFW() // FFW
    {
        // Fast-forward is one tick every 0.1 s.
        tickTime = ffwTickTime;
    }

    // Resume running the simulation - only works if the simulation was running in the first place
    public void resumePlayback()
    {
        // Does nothing after completion; the resume sound plays even when not paused, but state
        // and labels change only from paused.
        if (levelCompleted) return;

        AudioManager.manager.onResumePlayback();

        if (playbackState == PlaybackState.paused)
        {
            if (playBtnText) playBtnText.text = "PAUSE";
            if (pauseIcon) pauseIcon.gameObject.SetActive(true);
            if (playIcon) playIcon.gameObject.SetActive(false);
            if (resumeIcon) resumeIcon.gameObject.SetActive(false);

            playbackState = PlaybackState.playing;
            foreach (RackRow rackRow in rackRows)
            {
                ModuleInterfacingHandler[] modules = rackRow.GetComponentsInChildren<ModuleInterfacingHandler>();
                foreach (ModuleInterfacingHandler module in modules)
                {
                    if (module.moduleBehaviour)
                    {
                        // Each module behaviour is told to resume without any reset of counters.
                        module.moduleBehaviour.onResumePlayback();
                    }
                }
            }
        }        
    }

    // Stop the simulation
    public void stopPlayback()
    {
        // Sound and button label switch to the stopped look on every call, whatever the state.
        AudioManager.manager.onStopPlayback();

        playBtnText.text = "PLAY";
        if (pauseIcon) pauseIcon.gameObject.SetActive(false);
        if (playIcon) playIcon.gameObject.SetActive(true);
        if (resumeIcon) resumeIcon.gameObject.SetActive(false);

        // From playing or paused, every module gets onStopPlayback then resetIOState, and the
        // timestep and stability counters plus the unstable indicator are cleared.
        if (playbackState == PlaybackState.paused || playbackState == PlaybackState.playing)
        {
            playbackState = PlaybackState.stopped;
            foreach (RackRow rackRow in rackRows)
            {
                ModuleInterfacingHandler[] modules = rackRow.GetComponentsInChildren<ModuleInterfacingHandler>();
                foreach (ModuleInterfacingHandler module in modules)
                {
                    if (module.moduleBehaviour)
                    {
                        module.moduleBehaviour.onStopPlayback();
                        module.moduleBehaviour.resetIOState();
                    }
                }
            }

            timestepCounter = 0;
            stabilityResetCtr = 0;
            if(unstableIndicator) unstableIndicator.gameObject.SetActive(false);
            stabilityCtr = 0; // Reset the stability counter
        }
        else
        {
            // Calling this while already stopped only clears the final input module's history.
            finalInputModule.clearHistory();
        }
    }

    // Pause the simulation - only works if the simulation was running in the first place
    public void pausePlayback()
    {
        // Pausing only acts from playing; module state is kept so resumePlayback continues from
        // the same timestep.
        if (levelCompleted) return;

        AudioManager.manager.onPausePlayback();

        if (playbackState == PlaybackState.playing)
        {
            playBtnText.text = "RESUME";
            if (pauseIcon) pauseIcon.gameObject.SetActive(false);
            if (playIcon) playIcon.gameObject.SetActive(false);
            if (resumeIcon) resumeIcon.gameObject.SetActive(true);

            playbackState = PlaybackState.paused;
            foreach (RackRow rackRow in rackRows)
            {
                ModuleInterfacingHandler[] modules = rackRow.GetComponentsInChildren<ModuleInterfacingHandler>();
                foreach (ModuleInterfacingHandler module in modules)
                {
                    if (module.moduleBehaviour)
                    {
                        module.moduleBehaviour.onPausePlayback();
                    }
                }
            }
        }        
    }

    /// <summary>
    /// Toggles play, pause and resume by state, and always sets standard speed first, so pressing
    /// it during fast-forward pauses and drops back to standard speed.
    /// </summary>
    public void onPressPlay()
    {
        panelButton.hideBrief();
        setTickTimeToStandard();
        if(playbackState == PlaybackState.playing)
        {
            pausePlayback();
        }
        else if(playbackState == PlaybackState.stopped)
        {
            startPlayback();
        }
        else if(playbackState == PlaybackState.paused)
        {
            resumePlayback();
        }
    }

    /// <summary>
    /// Sets fast speed, then starts or resumes; while already playing it only changes the tick
    /// time.
    /// </summary>
    public void onPressFFW()
    {
        panelButton.hideBrief();
        setTickTimetoFFW();
        if (playbackState == PlaybackState.stopped)
        {
            startPlayback();
        }
        else if (playbackState == PlaybackState.paused)
        {
            resumePlayback();
        }
    }

    /// <summary>
    /// Pause toggle for a TextMeshPro label: ignored when stopped or completed, otherwise sets the
    /// label and icons and calls pausePlayback or resumePlayback, which also update the main play
    /// button.
    /// </summary>
    public void onPause(TextMeshProUGUI btnText = null)
    {
        if (levelCompleted) return;

        if (playbackState == PlaybackState.stopped)
        {
            return;
        }
        if (playbackState == PlaybackState.playing)
        {
            if (btnText) btnText.text = "RESUME";
            if (pauseIcon) pauseIcon.gameObject.SetActive(false);
            if (playIcon) playIcon.gameObject.SetActive(false);
            if (resumeIcon) resumeIcon.gameObject.SetActive(true);
            pausePlayback();
        }
        else if (playbackState == PlaybackState.paused)
        {
            if (btnText) btnText.text = "PAUSE";
            if (pauseIcon) pauseIcon.gameObject.SetActive(true);
            if (playIcon) playIcon.gameObject.SetActive(false);
            if (resumeIcon) resumeIcon.gameObject.SetActive(false);
            resumePlayback();
        }
    }

    // To call if we are using a regular text as our button text
    public void onPause(Text btnText = null)
    {
        if (levelCompleted) return;

        if (playbackState == PlaybackState.stopped)
        {
            return;
        }
        if (playbackState == PlaybackState.playing)
        {
            if (btnText) btnText.text = "RESUME";
            if (pauseIcon) pauseIcon.gameObject.SetActive(false);
            if (playIcon) playIcon.gameObject.SetActive(false);
            if (resumeIcon) resumeIcon.gameObject.SetActive(true);
            pausePlayback();
        }
        else if (playbackState == PlaybackState.paused)
        {
            if (btnText) btnText.text = "PAUSE";
            if (pauseIcon) pauseIcon.gameObject.SetActive(true);
            if (playIcon) playIcon.gameObject.SetActive(false);
            if (resumeIcon) resumeIcon.gameObject.SetActive(false);
            resumePlayback();
        }
    }

    // Rendering and Object Pooling Functions
    public void storeRailObject(GameObject obj)
    {
        // Parents with worldPositionStays false so the rail takes the pool's local space, then
        // hides it.
        obj.transform.SetParent(railObjPool.transform, false);
        obj.SetActive(false);
    }

    /// <summary>
    /// Takes the pool's first child, moves it to the pool's own parent and reactivates it; returns
    /// null when the pool is empty, so callers must handle null and reparent the result.
    /// </summary>
    public GameObject getRailObject()
    {
        if (railObjPool.transform.childCount > 0)
        {
            GameObject railModule = railObjPool.transform.GetChild(0).gameObject;
            railModule.transform.SetParent(railObjPool.transform.parent, false);
            railModule.SetActive(true);

            return railModule;
        }

        return null;
    }

    // Manipulating Patch Cable Lists
    public void addPatchCableToList(PatchCable cable)
    {
        // Called when a cable is created in Update, so every counted cable is listed.
        patchCables.Add(cable);
    }

    public void removePatchCableFromList(PatchCable cable)
    {
        // Removing a cable not in the list leaves the list unchanged.
        patchCables.Remove(cable);
    }

    /// <summary>
    /// Index -1 (the default) returns to random colours and a white overlay; any other index must
    /// be valid for cableColors and tints the overlay at half alpha.
    /// </summary>
    public void onSetColor(int index = -1)
    {
        colorIndex = index;
        if (colorIndex < 0) colorSelectorButtonOverlay.color = Color.white; // No routing paradigm
        else colorSelectorButtonOverlay.color = cableColors[colorIndex]; // Routing paradigm
        Color col = colorSelectorButtonOverlay.color;
        col.a = 0.5f;
        colorSelectorButtonOverlay.color = col;
    }

    /// <summary>
    /// Zeroes stabilityCtr so the current tick cannot advance the timestep. Example: with 3 cables
    /// the unstable indicator appears on the 30th reset since the last advance; with no cables, on
    /// the 10th.
    /// </summary>
    public void resetStabilityCtr()
    {
        stabilityResetCtr++;
        if(stabilityResetCtr >= Mathf.Max(1, patchCables.Count) * 10 && unstableIndicator) unstableIndicator.gameObject.SetActive(true);
        stabilityCtr = 0;
    }

    /// <summary>
    /// On the last level it loads the final build scene; otherwise it sets signalFileToLoad and
    /// reloads the current scene, which Awake then reads.
    /// </summary>
    public void loadNextScene()
    {
        if(signalFile == levelSequence[levelSequence.Count - 1]) // Load main menu
        {
            SceneManager.LoadScene(SceneManager.sceneCountInBuildSettings - 1);
        }
        else
        {        
            if (signalFile == debugPuzzle)
            {
                signalFileToLoad = levelSequence[0];
            }
            else
            {
                // Each pass that does not find a next level writes the first level, so an unknown
                // file ends on index 0. Example: at index 2 of 5, passes 0 and 1 write index 0,
                // and pass 2 writes index 3 and breaks.
                for (int i = 0; i < levelSequence.Count; i++)
                {
                    if (signalFile == levelSequence[i])
                    {
                        if(i + 1 < levelSequence.Count)
                        {
                            signalFileToLoad = levelSequence[i + 1];
                            break;
                        }
                    }
                    signalFileToLoad = levelSequence[0];
                }
            }

            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }

    /// <summary>
    /// Reloads the scene with the previous level; the debug puzzle and the first level both go to
    /// index 0. Example: index 3 loads index 2.
    /// </summary>
    public void loadPrevScene()
    {
        if (signalFile == debugPuzzle)
        {
            signalFileToLoad = levelSequence[0];
        }
        else
        {
            // As in loadNextScene, a level that is not found falls back to index 0 because every
            // non-breaking pass writes it.
            for (int i = 0; i < levelSequence.Count; i++)
            {
                if (signalFile == levelSequence[i])
                {
                    if (i > 0)
                    {
                        signalFileToLoad = levelSequence[i - 1];
                        break;
                    }
                }
                signalFileToLoad = levelSequence[0];
            }
        }

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Requests the debug puzzle, which Awake recognises and loads without touching level
    /// progression.
    /// </summary>
    public void loadDebugScene()
    {
        signalFileToLoad = debugPuzzle;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Consumes the file text from the front, character by character. Sections in order: module par
    /// line, rack unit par line, cable par, brief, story intro, story outro, module names, rack
    /// layout and blank texts, each closed by '|', then comma-separated signal data. Blanks,
    /// catalog and graphs are built from these.
    /// </summary>
    public void parseSignalFile()
    {
        List<SignalList> inSignals = new List<SignalList>();
        List<SignalList> outSignals = new List<SignalList>();
        List<string> modulesNeeded = new List<string>();
        List<List<string>> lines = new List<List<string>>();
        string data = signalFile.ToString();
        string storyIntro = "";
        string storyOutro = "";
        string puzzleBrief = "";

        string outstr = "";
        // Reads up to the first line feed; int.Parse allows trailing whitespace, so a carriage
        // return before the line feed still parses.
        while (data[0] != '\n')
        {
            outstr += data[0].ToString();
            data = data.Remove(0, 1);
        }                
        data = data.Remove(0, 1);
        modCountPar = int.Parse(outstr);
        outstr = "";
        while (data[0] != '\n')
        {
            outstr += data[0].ToString();
            data = data.Remove(0, 1);
        }
        data = data.Remove(0, 1);
        ruCountPar = int.Parse(outstr);
        outstr = "";
        // The cable par ends at '|' rather than a line break.
        while (data[0] != '|')
        {
            outstr += data[0].ToString();
            data = data.Remove(0, 1);
        }
        data = data.Remove(0, 1);
        cableCountPar = int.Parse(outstr);
        outstr = "";
        // The brief starts right after the cable par's '|', so line breaks there stay in the
        // brief; only the intro and outro skip leading CR and LF.
        while (data[0] != '|')
        {
            puzzleBrief += data[0].ToString();
            data = data.Remove(0, 1);
        }
        data = data.Remove(0, 1);
        while (data[0] == '\n' || data[0] == '\r') data = data.Remove(0, 1);
        // Leading line breaks were skipped just above, so the intro starts at its first visible
        // character.
        while (data[0] != '|')
        {
            storyIntro += data[0].ToString();
            data = data.Remove(0, 1);
        }
        data = data.Remove(0, 1);
        while (data[0] == '\n' || data[0] == '\r') data = data.Remove(0, 1);
        while (data[0] != '|')
        {
            storyOutro += data[0].ToString();
            data = data.Remove(0, 1);
        }
        data = data.Remove(0, 1);
        if(storyIntroText) storyIntroText.text = storyIntro;
        if(storyOutroText) storyOutroText.text = storyOutro;
        if(puzzleBriefText) puzzleBriefText.text = puzzleBrief;
        if(puzzleBriefText2) puzzleBriefText2.text = puzzleBrief;
        // The level title shown is the text asset's name.
        levelNameText.text = signalFile.name;

        string str = "";
        // Printable ASCII (32 to 126) builds a module name and any other character ends it, so
        // names are one per line and may contain spaces.
        while (data[0] != '|')
        {
            if (data[0] > 31 && data[0] < 127)
            {                
                str += data[0];
                data = data.Remove(0, 1);
            }
            else
            {
                if (str.Length > 0)
                {
                    modulesNeeded.Add(str);
                    str = "";
                }
                data = data.Remove(0, 1);
            }
            
        }
        data = data.Remove(0, 1);
        if (str.Length > 0) modulesNeeded.Add(str);

        str = "";
        // Each control character run opens a new row and commas split tokens within it. Rows open
        // only on line breaks, so the first row's tokens must follow a line break after the '|';
        // consecutive blank lines collapse into one row break.
        while (data[0] != '|')
        {
            if (data[0] > 31 && data[0] < 127)
            {
                if (data[0] == ',')
                {
                    if (str.Length > 0) lines[lines.Count - 1].Add(str);
                    str = "";
                    data = data.Remove(0, 1);
                }
                else
                {
                    str += data[0];
                    data = data.Remove(0, 1);
                }
               
            }
            else
            {
                if (str.Length > 0)
                {
                    lines[lines.Count - 1].Add(str);
                    str = "";
                }
                lines.Add(new List<string>());
                while (data[0] <= 31 || data[0] >= 127) data = data.Remove(0, 1);
            }
        }
        data = data.Remove(0, 1);
        if (str.Length > 0) lines[lines.Count - 1].Add(str);

        str = "";
        List<string> texts = new List<string>();

        // Texts for text and brief blanks, one per line, used in order by the layout tokens.
        while (data[0] != '|')
        {
            if (data[0] > 31 && data[0] < 127)
            {
                str += data[0];
                data = data.Remove(0, 1);
            }
            else
            {
                if (str.Length > 0)
                {
                    texts.Add(str);
                    str = "";
                }
                data = data.Remove(0, 1);
            }

        }

        data = data.Remove(0, 1);
        str = "";
        int textCounter = 0;
        List<List<GameObject>> rackRowsToAdd = new List<List<GameObject>>();
        // Row i of the layout fills rackRows[i]. A token starting with T or B is a text or brief
        // blank whose rack units follow the letter and which takes the next text; any other token
        // is a plain blank of that many units.
        for (int i = 0; i < lines.Count; i++)
        {
            rackRowsToAdd.Add(new List<GameObject>());
            for (int j = 0; j < lines[i].Count; j++)            
            {
                if (lines[i][j][0] == 'T' || lines[i][j][0] == 'B')
                { 
                    int ru = int.Parse(lines[i][j].Remove(0, 1));                 

                    string myText = texts[textCounter];
                    // A caret in the text becomes a line break.
                    myText = myText.Replace('^', '\n');
                    textCounter++;

                    GameObject gameObject = null;
                    if (lines[i][j][0] == 'T') gameObject = Instantiate(textBlankPrefab);
                    else if (lines[i][j][0] == 'B') gameObject = Instantiate(briefBlankPrefab);

                    // Blanks are sized to their rack units, marked not deletable and position
                    // locked, which keeps them out of the module count and deleteAllModules.
                    gameObject.GetComponent<ModuleInterfacingHandler>().rackUnits = ru;
                    gameObject.GetComponent<ModuleInterfacingHandler>().updateModuleSize();
                    gameObject.GetComponent<ModuleInterfacingHandler>().deletable = false;
                    gameObject.GetComponent<ModuleInterfacingHandler>().positionLocked = true;
                    
                    TextMeshProUGUI textInBrief = gameObject.transform.GetComponentInChildren<TextMeshProUGUI>();
                    textInBrief.text = myText;
                    // A brief blank also writes the level name into the first child of its text
                    // object.
                    if (lines[i][j][0] == 'B')
                    {
                        TextMeshProUGUI textInContainer = textInBrief.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
                        textInContainer.text = signalFile.name;
                    }
                    gameObject.transform.SetParent(rackRows[i].transform, false);
                    rackRowsToAdd[rackRowsToAdd.Count - 1].Add(gameObject);
                    
                }
                else
                {                    
                    int ru = int.Parse(lines[i][j]);

                    GameObject blankModule = Instantiate(blankPrefab);

                    blankModule.GetComponent<ModuleInterfacingHandler>().rackUnits = ru;
                    blankModule.GetComponent<ModuleInterfacingHandler>().updateModuleSize();
                    blankModule.GetComponent<ModuleInterfacingHandler>().positionLocked = true;
                    blankModule.GetComponent<ModuleInterfacingHandler>().deletable = false;

                    blankModule.transform.SetParent(rackRows[i].transform, false);
                    rackRowsToAdd[rackRowsToAdd.Count - 1].Add(blankModule);
                    
                }                
            }
            
        }
        // Runs after every row holds its blanks, so the rows can fill the remaining space.
        foreach(RackRow rackRow in rackRows)
        {
            rackRow.fillRackUnits();
        }

        // Reshuffle indices so that sample manipulator and microphone are at the extreme ends
        finalInputModule.transform.SetAsLastSibling();
        // Final input and output are moved to the ends first, then each row's blanks are appended
        // last in order and its first half moved to the front one by one. Example with [a, b, c,
        // d]: the row starts b, a and ends c, d; with three blanks only the first goes to the
        // front.
        finalOutputModule.transform.SetAsFirstSibling();
        foreach (List<GameObject> rackRow in rackRowsToAdd)
        {
            foreach (GameObject rail in rackRow)
            {
                rail.transform.SetAsLastSibling();
            }
        }

        foreach (List<GameObject> rackRow in rackRowsToAdd)
        {   
            for (int i = 0; i < rackRow.Count/2; i++)
            {
                rackRow[i].transform.SetAsFirstSibling();
            }
        }



        // Break down the string into tokens, delimited by "," and newline characters
        List<string> tokens = new List<string>();

        // Only commas split values; CR and LF are dropped, so a value at the end of a line needs a
        // trailing comma or it merges with the next line. Example: "SRC,1,2,\nOUT,3," gives SRC,
        // 1, 2, OUT, 3.
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i] == ',')
            {
                tokens.Add(str);
                str = "";
            }
            else if (data[i] == '\n' || data[i] == '\r') { }
            else str += data[i];
        }
        // A final value without a trailing comma is still kept.
        if (str.Length > 0) tokens.Add(str);

        // Populate inSignals and outSignals from the tokenized string
        bool isInSignalMode = true; // Switch between reading to inSignals or outSignals

        foreach (var token in tokens)
        {
            if (!token.Contains("\n") && !token.Contains("\r"))
            {
                // SRC and OUT each open a new signal list, and the numbers after them go to the
                // most recently opened list of that kind.
                if (token == "SRC") // In signal
                {
                    isInSignalMode = true;
                    inSignals.Add(new SignalList());
                    continue;
                }
                else if (token == "OUT") // Out signal
                {
                    isInSignalMode = false;
                    outSignals.Add(new SignalList());
                    continue;
                }
                

                // Standard parsing
                if (isInSignalMode)
                {
                    inSignals[inSignals.Count - 1].list.Add(int.Parse(token));
                }
                else
                {
                    outSignals[outSignals.Count - 1].list.Add(int.Parse(token));
                }
            }
        }

        // Store the parsed data
        finalInputModule.expectedSignals = outSignals;
        // SRC lists go to the final output module and OUT lists to the final input module; the
        // graphs below follow the same pairing.
        finalOutputModule.outputSignals = inSignals;

        // Add the waveform graphs
        finalInputModule.waveformGraphs.Clear();
        // Cleared before the new graphs are added so each graph list matches the parsed signals.
        finalOutputModule.waveformGraphs.Clear();

        // Populate module catalog
        // If ALL is included, populate with all modules
        foreach(var module in modulesNeeded)
        {
            // ALL adds a catalog item for every GameObject under Resources/Modules and stops
            // reading names, so names after it are ignored and names before it are listed twice.
            GameObject rackModule = null;
            if(module == "ALL")
            {
                var resourceModules = Resources.LoadAll("Modules");
                foreach (var resourceModule in resourceModules)
                {
                    rackModule = resourceModule as GameObject;
                    if (rackModule != null)
                    {

                        GameObject newModuleCatalogItem = Instantiate(moduleCatalogItemPrefab);
                        ModuleCatalogItem item = newModuleCatalogItem.GetComponent<ModuleCatalogItem>();

                        Sprite moduleThumbnail = Resources.Load<Sprite>("Thumbnails/" + resourceModule.name); // Path to the thumbnail
                        if (moduleThumbnail)
                        {
                            item.moduleImage.sprite = moduleThumbnail;
                            Vector2 mySize = item.moduleImage.GetComponent<RectTransform>().sizeDelta;
                            // Keeps the thumbnail's aspect ratio at the item's height: height 100
                            // with a 256 by 128 texture gives width 200.
                            mySize.x = mySize.y * moduleThumbnail.texture.width / moduleThumbnail.texture.height;
                            item.moduleImage.GetComponent<RectTransform>().sizeDelta = mySize;
                        }
                        item.modulePrefab = rackModule.GetComponent<ModuleInterfacingHandler>();


                        newModuleCatalogItem.transform.SetParent(moduleCatalog.transform, false);
                    }
                }
                break;
            }
          
            // A name with no matching prefab under Resources/Modules is skipped without an item.
            rackModule = Resources.Load("Modules/" + module) as GameObject;
            if(rackModule != null)
            {
                
                GameObject newModuleCatalogItem = Instantiate(moduleCatalogItemPrefab);
                ModuleCatalogItem item = newModuleCatalogItem.GetComponent<ModuleCatalogItem>();

                Sprite moduleThumbnail = Resources.Load<Sprite>("Thumbnails/" + module); // Path to the thumbnail
                if (moduleThumbnail)
                {
                    item.moduleImage.sprite = moduleThumbnail;
                    Vector2 mySize = item.moduleImage.GetComponent<RectTransform>().sizeDelta;
                    mySize.x = mySize.y * moduleThumbnail.texture.width / moduleThumbnail.texture.height;
                    item.moduleImage.GetComponent<RectTransform>().sizeDelta = mySize;
                }
                item.modulePrefab = rackModule.GetComponent<ModuleInterfacingHandler>();
                

                newModuleCatalogItem.transform.SetParent(moduleCatalog.transform, false);
            }
        }

        // One send graph per SRC list, titled SRC 1, SRC 2 and so on, and one receive graph per
        // OUT list.
        for (int i = 0; i < inSignals.Count; i++)
        {
            GameObject newGraph = Instantiate(sendWaveformGraphPrefab);
            newGraph.transform.SetParent(waveformGraphParent.transform, false);
            finalOutputModule.waveformGraphs.Add(newGraph.transform.GetComponentInChildren<WaveformGraph>());
            newGraph.transform.GetComponentInChildren<WaveformGraph>().headerText.text = "SRC " + (i + 1);
        }
        for (int i = 0; i < outSignals.Count; i++)
        {
            GameObject newGraph = Instantiate(receiveWaveformGraphPrefab);
            newGraph.transform.SetParent(waveformGraphParent.transform, false);
            finalInputModule.waveformGraphs.Add(newGraph.transform.GetComponentInChildren<WaveformGraph>());
            newGraph.transform.GetComponentInChildren<WaveformGraph>().headerText.text = "OUT " + (i + 1);
        }
    }

    public void deleteAllCables()
    {
        // Plays one disconnect sound, then repeatedly destroys the first listed cable until the
        // list is empty.
        AudioManager.manager.playJackDisconnect();
        while (patchCables.Count > 0)
        {

            patchCables[0].end1.destroyCable();

        }
    }

    /// <summary>
    /// Reloads the current scene with the same level, resetting all rack and cable state.
    /// </summary>
    public void replayLevel()
    {
        signalFileToLoad = signalFile;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Only modules that are not rails, are deletable and are not position locked are removed. They
    /// are collected first so the child array is not changed during the scan, and rail objects are
    /// added at each removed module's sibling index to fill its units.
    /// </summary>
    public void deleteAllModules()
    {
        AudioManager.manager.playModuleDestroy();
        foreach (RackRow rackRow in rackRows)
        {
            List<ModuleInterfacingHandler> modulesToDestroy = new List<ModuleInterfacingHandler>();
            ModuleInterfacingHandler[] modules = rackRow.GetComponentsInChildren<ModuleInterfacingHandler>();
            foreach (ModuleInterfacingHandler module in modules)
            {
                
                if (!module.isRail && module.deletable && !module.positionLocked)
                {
                    modulesToDestroy.Add(module);                    
                }
                
            }

            foreach(var module in modulesToDestroy)
            {
                module.destroyModule();
                rackRow.addRailObjects(module.rackUnits, module.transform.GetSiblingIndex());
            }
        }
    }

    public void showClickDragIndicator()
    {
        // Shows the hint; Update hides it 3 seconds later.
        clickDragIndicator.gameObject.SetActive(true);
    }

    public int getStabilityResetCtr()
    {
        // Read access to the number of stability resets since the last timestep advance.
        return stabilityResetCtr;
    }

    public void onRackLocked(bool val)
    {
        rackLocked = val;
    }

    public void onCablesLocked(bool val)
    {
        cablesLocked = val;
    }

    public void onControlsLocked(bool val)
    {
        controlsLocked = val;
    }
}
