/*
 * Drives the level-complete window, which has two pages toggled by nextPage and prevPage.
 * updateStats stores the run's counts, bests, record flags and pars, and resets the labels.
 * beginAnimation arms the timers and scrambles the outro text. Update then plays one of two
 * animations, chosen each frame by whether pg1 is active. On page 1 the module, RU and cable
 * counts tick up in turn, with par check marks and record banners. On page 2 the scrambled outro
 * is revealed letter by letter. Check marks, labels and sounds use LevelCompleteUIAnimation
 * triggers and AudioManager.manager.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;


public class LevelCompleteWindow : MonoBehaviour
{
    public GameObject pg1;
    public GameObject pg2;
    public TextMeshProUGUI statsText;
    public GameObject modCountCheck;
    public GameObject cableCountCheck;
    public GameObject ruCountCheck;
    public TextMeshProUGUI modCountText;
    public TextMeshProUGUI cableCountText;
    public TextMeshProUGUI ruCountText;
    public TextMeshProUGUI bestModCountText;
    public TextMeshProUGUI bestCableCountText;
    public TextMeshProUGUI bestRUCountText;
    public GameObject newRURecordText;
    public GameObject newCableRecordText;
    public GameObject newModuleRecordText;
    public TextMeshProUGUI storyOutroText;

    private int modCount;
    private int ruCount;
    private int cableCount;
    /// <summary>
    /// A value of -1 means no previous best exists, and updateStats then shows "None" instead of a
    /// number.
    /// </summary>
    private int bestModCount = -1;
    private int bestRUCount = -1;
    private int bestCableCount = -1;

    private bool newModRecord;
    private bool newRURecord;
    private bool newCableRecord;

    /// <summary>
    /// The pars default to 100 until updateStats overwrites them. A count at or below its par earns
    /// a check mark.
    /// </summary>
    private int parModCount = 100;
    private int parRUCount = 100;
    private int parCableCount = 100;

    /// <summary>
    /// Holds the real outro text captured by beginAnimation. The page-2 reveal compares each
    /// position against it while storyOutroText shows the scrambled version.
    /// </summary>
    private string storyText = "";
    
    /// <summary>
    /// Length in seconds of each count-up. Every later step of a stage is timed as an offset from
    /// this value.
    /// </summary>
    private float page1AnimationTime = 0.75f;
    private float page1Timer;
    private float page2Timer;
    /// <summary>
    /// Seconds between page-2 reveal ticks. At 0.05 s, the 29 ticks to a full reveal take about
    /// 1.45 s.
    /// </summary>
    private float page2AnimationIntervalTime = 0.05f;
    private float page2IntervalTimer;

    /// <summary>
    /// Number of letters revealed so far, counted from A/a. Once it passes 26, every character is
    /// shown.
    /// </summary>
    private int alphabetIndex;
    
    /// <summary>
    /// Symbol pool used to fill scrambled positions, both in beginAnimation and during the reveal
    /// flicker.
    /// </summary>
    private string randCharBuf = "{}#@%$^&?><;'{}\\|+=-_()*!~.,/";

    /// <summary>
    /// Selects which counter animates: 0 is modules, 1 is RU and 2 is cables. Values of 3 or more
    /// match no case, so page 1 then stays still.
    /// </summary>
    private int page1AnimationStage = 0;

    /// <summary>
    /// Switching pages also switches Update's branch, because Update tests pg1.activeSelf each
    /// frame.
    /// </summary>
    public void nextPage()
    {
        pg1.SetActive(false);
        pg2.SetActive(true);
    }

    public void prevPage()
    {
        pg1.SetActive(true);
        pg2.SetActive(false);
    }

    /// <summary>
    /// Stores every figure for Update to animate, then puts the UI into its pre-animation state.
    /// All checks and record banners are hidden, bests show the old value or "None", and the
    /// counters show "0".
    /// </summary>
    public void updateStats(int modCount, int ruCount, int cableCount, 
        int bestModCount, int bestRUCount, int bestCableCount, 
        bool newModRecord, bool newRURecord, bool newCableRecord, 
        int parModCount, int parRUcount, int parCableCount)
    {
        this.newCableRecord = newCableRecord;
        this.newRURecord = newRURecord;
        this.newModRecord = newModRecord;
        this.modCount = modCount;
        this.ruCount = ruCount;
        this.cableCount = cableCount;
        this.bestModCount = bestModCount;
        this.bestRUCount = bestRUCount;
        this.bestCableCount = bestCableCount;
        this.parCableCount = parCableCount;
        this.parModCount = parModCount;
        this.parRUCount = parRUcount;
        
        cableCountCheck.SetActive(false);
        ruCountCheck.SetActive(false);
        modCountCheck.SetActive(false);
        newRURecordText.gameObject.SetActive(false);
        newModuleRecordText.gameObject.SetActive(false);
        newCableRecordText.gameObject.SetActive(false);
        
        if (this.bestModCount == -1)
            bestModCountText.text = "None";
        else
            bestModCountText.text = this.bestModCount.ToString();
        if (this.bestRUCount == -1)
            bestRUCountText.text = "None";
        else
            bestRUCountText.text = this.bestRUCount.ToString();
        if (this.bestCableCount == -1)
            bestCableCountText.text = "None";
        else
            bestCableCountText.text = this.bestCableCount.ToString();
        
        // Counters start at "0" so the first count-up step can detect a change and play its pulse.
        modCountText.text = "0";
        cableCountText.text = "0";
        ruCountText.text = "0";
    }

    public void Update()
    {
        if (pg1.activeSelf)
        {


            // Each stage runs a timed timeline from page1Timer. With the 0.75 s base, the count-up
            // runs to 0.75, the exact value is set to 1.0, the par check fires in 1.0–1.25, and
            // the pause lasts to 1.75. The record banner fires in 1.75–2.0, the second pause lasts
            // to 2.25, and then the next stage begins.
            switch (page1AnimationStage)
            {
                case 0:
                    if (page1Timer <= page1AnimationTime)
                    {
                        // Lerp clamps its fraction to 0..1. The negative start time from
                        // beginAnimation therefore holds the counter at 0 for half a second. For
                        // example, a count of 20 at 0.375 s shows 10.
                        var rounded = Mathf.RoundToInt(Mathf.Lerp(0, modCount, page1Timer / page1AnimationTime));
                        // Sound and pop effects fire only when the shown number changes, not on
                        // every frame.
                        if (rounded.ToString() != modCountText.text)
                        {
                            // A new pulse plays only if the repeat clip has stopped or is more
                            // than 0.025 s in. This keeps fast counting from restarting the clip
                            // every frame.
                            if (AudioManager.manager.signalPulse_Correct_Repeat.time > 0.025f ||
                                !AudioManager.manager.signalPulse_Correct_Repeat.isPlaying)
                            {
                                AudioManager.manager.playGenericCorrectPulse();
                            }

                            if (modCountText.GetComponent<LevelCompleteUIAnimation>())
                            {
                                modCountText.GetComponent<LevelCompleteUIAnimation>().trigger();
                            }
                        }

                        modCountText.text = rounded.ToString();
                    }
                    else if (page1Timer <= page1AnimationTime + 0.25f)
                    {
                        // Sets the exact total in case the last count-up frame ended just short of
                        // it.
                        modCountText.text = modCount.ToString();
                    }
                    else if (page1Timer <= page1AnimationTime + 0.5f)
                    {
                        // The check appears only when the count is at or below par. For example, 8
                        // modules against a par of 10 shows it.
                        if (modCount <= parModCount)
                        {
                            // The trigger fires only on the first activation. This stops a second
                            // pass from replaying the pop animation.
                            if (!modCountCheck.activeSelf && modCountCheck.GetComponent<LevelCompleteUIAnimation>())
                            {
                                modCountCheck.GetComponent<LevelCompleteUIAnimation>().trigger();
                            }

                            modCountCheck.SetActive(true);
                            AudioManager.manager.playPerformEvalSFX();
                        }

                        // Moving the timer just past the window makes this one-shot step run on a
                        // single frame. Without it, the sound would replay every frame for 0.25 s.
                        page1Timer = page1AnimationTime + 0.501f;
                    }
                    else if (page1Timer <= page1AnimationTime + 1)
                    {
                        
                    }
                    else if (page1Timer <= page1AnimationTime + 1.25f)
                    {
                        if (newModRecord)
                        {
                            if (!newModuleRecordText.activeSelf && newModuleRecordText.GetComponentInChildren<LevelCompleteUIAnimation>())
                            {
                                newModuleRecordText.GetComponentInChildren<LevelCompleteUIAnimation>().trigger();
                            }

                            newModuleRecordText.gameObject.SetActive(true);

                            AudioManager.manager.playGenericCorrectPulse2();
                            
                            // On a record, the best label takes the new count, because the stored
                            // best passed in was the old one.
                            bestModCountText.text = modCount.ToString();
                            if (bestModCountText.GetComponent<LevelCompleteUIAnimation>())
                            {
                                bestModCountText.GetComponent<LevelCompleteUIAnimation>().trigger();
                            }
                        }

                        // This jump makes the record step one-shot, in the same way as the par
                        // check.
                        page1Timer = page1AnimationTime + 1.251f;
                    }
                    else if (page1Timer <= page1AnimationTime + 1.5f)
                    {
                        
                    }
                    else
                    {
                        // Resets the clock for the next stage. Later stages start at 0 rather than
                        // -0.5, so they have no initial hold.
                        page1Timer = 0;
                        page1AnimationStage += 1;
                    }
                    // Added after any reset, so the next stage begins one frame's delta ahead.
                    page1Timer += Time.deltaTime;
                    break;
                // Follows the same timeline as the module stage, applied to the RU counter, par
                // and best.
                case 1:
                    if (page1Timer <= page1AnimationTime)
                    {
                        var rounded = Mathf.RoundToInt(Mathf.Lerp(0, ruCount, page1Timer / page1AnimationTime));
                        if (rounded.ToString() != ruCountText.text)
                        {
                            if (AudioManager.manager.signalPulse_Correct_Repeat.time > 0.025f ||
                                !AudioManager.manager.signalPulse_Correct_Repeat.isPlaying)
                            {
                                AudioManager.manager.playGenericCorrectPulse();
                            }

                            if (ruCountText.GetComponent<LevelCompleteUIAnimation>())
                            {
                                ruCountText.GetComponent<LevelCompleteUIAnimation>().trigger();
                            }
                        }

                        ruCountText.text = rounded.ToString();
                    }
                    else if (page1Timer <= page1AnimationTime + 0.25f)
                    {
                        ruCountText.text = ruCount.ToString();
                    }
                    else if (page1Timer <= page1AnimationTime + 0.5f)
                    {
                        if (ruCount <= parRUCount)
                        {
                            if (!ruCountCheck.activeSelf && ruCountCheck.GetComponent<LevelCompleteUIAnimation>())
                            {
                                ruCountCheck.GetComponent<LevelCompleteUIAnimation>().trigger();
                            }

                            ruCountCheck.SetActive(true);
                            AudioManager.manager.playPerformEvalSFX();
                        }

                        page1Timer = page1AnimationTime + 0.501f;
                    }
                    else if (page1Timer <= page1AnimationTime + 1)
                    {
                        
                    }
                    else if (page1Timer <= page1AnimationTime + 1.25f)
                    {
                        if (newRURecord)
                        {
                            if (!newRURecordText.activeSelf && newRURecordText.GetComponentInChildren<LevelCompleteUIAnimation>())
                            {
                                newRURecordText.GetComponentInChildren<LevelCompleteUIAnimation>().trigger();
                            }

                            newRURecordText.gameObject.SetActive(true);
                            
                            bestRUCountText.text = ruCount.ToString();
                            if (bestRUCountText.GetComponent<LevelCompleteUIAnimation>())
                            {
                                bestRUCountText.GetComponent<LevelCompleteUIAnimation>().trigger();
                            }

                            AudioManager.manager.playGenericCorrectPulse2();
                        }

                        page1Timer = page1AnimationTime + 1.251f;
                    }
                    else if (page1Timer <= page1AnimationTime + 1.5f)
                    {
                        
                    }
                    else
                    {
                        page1Timer = 0;
                        page1AnimationStage += 1;
                    }
                    page1Timer += Time.deltaTime;
                    break;
                // Follows the same timeline again for cables. After this stage the stage index
                // becomes 3 and page 1 stops animating.
                case 2:
                    if (page1Timer <= page1AnimationTime)
                    {
                        var rounded = Mathf.RoundToInt(Mathf.Lerp(0, cableCount, page1Timer / page1AnimationTime));
                        if (rounded.ToString() != cableCountText.text)
                        {
                            if (AudioManager.manager.signalPulse_Correct_Repeat.time > 0.025f ||
                                !AudioManager.manager.signalPulse_Correct_Repeat.isPlaying)
                            {
                                AudioManager.manager.playGenericCorrectPulse();
                            }
                            
                            if (cableCountText.GetComponent<LevelCompleteUIAnimation>())
                            {
                                cableCountText.GetComponent<LevelCompleteUIAnimation>().trigger();
                            }
                            
                        }

                        cableCountText.text = rounded.ToString();
                    }
                    else if (page1Timer <= page1AnimationTime + 0.25f)
                    {
                        cableCountText.text = cableCount.ToString();
                    }
                    else if (page1Timer <= page1AnimationTime + 0.5f)
                    {
                        if (cableCount <= parCableCount)
                        {
                            if (!cableCountCheck.activeSelf && cableCountCheck.GetComponent<LevelCompleteUIAnimation>())
                            {
                                cableCountCheck.GetComponent<LevelCompleteUIAnimation>().trigger();
                            }

                            cableCountCheck.SetActive(true);
                            AudioManager.manager.playPerformEvalSFX();
                        }

                        page1Timer = page1AnimationTime + 0.501f;
                    }
                    else if (page1Timer <= page1AnimationTime + 1)
                    {
                        
                    }
                    else if (page1Timer <= page1AnimationTime + 1.25f)
                    {
                        if (newCableRecord)
                        {
                            if (!newCableRecordText.activeSelf && newCableRecordText.GetComponentInChildren<LevelCompleteUIAnimation>())
                            {
                                newCableRecordText.GetComponentInChildren<LevelCompleteUIAnimation>().trigger();
                            }

                            newCableRecordText.gameObject.SetActive(true);

                            AudioManager.manager.playGenericCorrectPulse2();
                            
                            
                            bestCableCountText.text = cableCount.ToString();
                            if (bestCableCountText.GetComponent<LevelCompleteUIAnimation>())
                            {
                                bestCableCountText.GetComponent<LevelCompleteUIAnimation>().trigger();
                            }
                            
                        }

                        page1Timer = page1AnimationTime + 1.251f;
                    }
                    else if (page1Timer <= page1AnimationTime + 1.5f)
                    {
                        
                    }
                    else
                    {
                        page1Timer = 0;
                        page1AnimationStage += 1;
                    }
                    page1Timer += Time.deltaTime;
                    break;
            }
        }
        else
        {
            // A reveal tick runs at most once per interval, not once per frame.
            if (page2IntervalTimer >= page2AnimationIntervalTime)
            {
                page2IntervalTimer = 0;
                // The index is capped at 29, which is past the last letter and also ends the tick
                // timer below.
                if (alphabetIndex <= 28)
                {
                    alphabetIndex++;
                }

                string newText = "";
                for (int i = 0; i < storyOutroText.text.Length; i++)
                {
                    // Newlines and spaces are never scrambled, so the line layout stays fixed
                    // while letters flicker.
                    if (storyText[i] == '\n')
                    {
                        newText += "\n";
                        continue;
                    }

                    if (storyText[i] == ' ')
                    {
                        newText += " ";
                        continue;
                    }
                    
                    char asciiVal = storyText[i];
                    // A letter is revealed once its offset from 'A' or 'a' is at most
                    // alphabetIndex. At index 2, for example, A–C and a–c show while later letters
                    // stay scrambled. Characters outside the letter ranges, such as digits, show
                    // only after the index passes 26.
                    if (alphabetIndex > 26 || (asciiVal - 65 <= alphabetIndex && asciiVal - 65 >= 0) ||
                        (asciiVal - 97 <= alphabetIndex && asciiVal - 97 >= 0))
                    {
                        newText += asciiVal;
                    }
                    else
                    {
                        // Each unrevealed position has an even chance of keeping its current glyph
                        // or taking a new random symbol. This produces the flicker.
                        if (Random.Range(0f, 1f) > 0.5f)
                        {
                            newText += storyOutroText.text[i];
                        }
                        else
                        {
                            newText += randCharBuf[Random.Range(0, randCharBuf.Length)];
                        }
                    }
                }

                // The tick sound stops once the index passes 27, so the last ticks before the cap
                // are silent.
                if (alphabetIndex <= 27)
                {
                    AudioManager.manager.playSwitchToggle(0);
                }

                storyOutroText.text = newText;
            }
            page2Timer += Time.deltaTime;
            // Once alphabetIndex reaches 29, the interval timer stops growing and no more reveal
            // ticks run.
            if (alphabetIndex <= 28)
            {
                page2IntervalTimer += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Prepares both animations. It saves the real outro text, sets page1Timer to -0.5 for a
    /// half-second hold, and replaces every character except spaces and newlines with a random
    /// symbol.
    /// </summary>
    public void beginAnimation()
    {
        // Must be captured before the scramble below overwrites the visible text.
        storyText = storyOutroText.text;
        page1Timer = -0.5f;
        page2Timer = 0;
        page2IntervalTimer = 0;
        string newStr = "";
        for (int i = 0; i < storyOutroText.text.Length; i++)
        {
            if (storyOutroText.text[i] == '\n')
            {
                newStr += "\n";
                continue;
            }

            if (storyOutroText.text[i] == ' ')
            {
                newStr += " ";
                continue;
            }
            newStr += randCharBuf[Random.Range(0, randCharBuf.Length)];
        }
        
        storyOutroText.text = newStr;
    }
}
