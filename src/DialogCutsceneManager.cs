/*
 * Plays a sequence of text lines one at a time, fading each in over attackTime, holding it for
 * sustainTime and fading it out over decayTime, then loads the scene at index sceneToLoad. A
 * click, Space or Return skips the current line, and Escape jumps straight to the scene. Before
 * either load, a set signal file is stored in LevelManager's static signalFileToLoad.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class DialogCutsceneManager : MonoBehaviour
{
    [SerializeField]
    public List<TextMeshProUGUI> dialog = new List<TextMeshProUGUI>();
    public float attackTime = 0.5f;
    public float sustainTime = 1.5f;
    public float decayTime = 0.5f;
    private float timer = 0.0f;
    private int currIndex = 0;
    public int sceneToLoad = -1;

    public TextAsset signalFile = null;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (currIndex < dialog.Count)
        {
            Color col = dialog[currIndex].color;
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
            {
                col.a = 0;
                dialog[currIndex].color = col;
                AudioManager.manager.playButtonPress(0);
                // Setting the timer to attackTime makes the next line appear at full alpha at once
                // instead of fading in.
                timer = attackTime;
                currIndex++;
            }
            else
            {
                // Escape is ignored while sceneToLoad is negative, and so is reaching the end of
                // the list.
                if (Input.GetKeyDown(KeyCode.Escape) && sceneToLoad >= 0)
                {
                    if (signalFile)
                    {
                        LevelManager.signalFileToLoad = signalFile;
                    }
                    SceneManager.LoadScene(sceneToLoad);
                }

                // With the defaults 0.5, 1.5 and 0.5, alpha is 0.5 at timer 0.25, 1 from 0.5 to
                // 2.0, and 0.5 again at 2.25; past 2.5 the line ends.
                if (timer <= attackTime)
                {
                    col.a = Mathf.Lerp(0, 1, timer / attackTime);
                }
                else if (timer <= attackTime + sustainTime)
                {
                    col.a = 1;
                }
                else if (timer <= attackTime + sustainTime + decayTime)
                {
                    col.a = Mathf.Lerp(1, 0, (timer - attackTime - sustainTime) / decayTime);
                }
                else
                {
                    col.a = 0;
                    dialog[currIndex].color = col;
                    currIndex++;
                    timer = 0;
                    // Returning before the timer advance means the incremented index, which may
                    // now be past the list's end, is not read this frame.
                    return;
                }

                timer += Time.deltaTime;
                dialog[currIndex].color = col;
            }
        }
        else if (sceneToLoad >= 0)
        {
            // Runs on every frame after the last line until the scene load takes effect.
            if (signalFile)
            {
                LevelManager.signalFileToLoad = signalFile;
            }
            SceneManager.LoadScene(sceneToLoad);
        }
    }
}
