/*
 * Draws a reference signal as one bar per timestep, then overlays a second signal that is added
 * one value at a time and marks each value as matching or not matching the reference. drawWaveform
 * rebuilds the reference and removes all existing bars. addToSecondWaveform appends at the next
 * index and compares against the stored reference value there. While the pointer is over a graph,
 * that graph's Update makes every graph in the final input and output modules show its labels for
 * the column under the mouse and fade its bars; leaving hides them on all of them. Update also
 * moves the playback head from the level manager's counter and tick progress.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class WaveformGraph : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// Number of columns the width is divided into; every x position and hover index divides by it,
    /// so it must not be zero.
    /// </summary>
    public int noOfTimeSteps = 50;
    public TextMeshProUGUI headerText;
    public GameObject linePrefab;
    public GameObject wrongSignalLinePrefab;
    public GameObject correctSignalLinePrefab;
    public GameObject textPrefab;
    public Image playbackHead;
    List<GameObject> signalTexts = new List<GameObject>();
    /// <summary>
    /// Values from the last drawWaveform, compared index by index with values added to the second
    /// waveform.
    /// </summary>
    List<int> drawnSignal = new List<int>();
    List<Image> firstWaveform = new List<Image>();
    List<Image> secondWaveform = new List<Image>();
    List<GameObject> secondWaveformTexts = new List<GameObject>();
    private bool shouldDrawSignalNumbers = false;
    private Vector3[] worldRect = new Vector3[4];
    void Start()
    {
        GetComponent<RectTransform>().GetWorldCorners(worldRect);
    }    

    // Update is called once per frame
    void Update()
    {
        // Only the hovered graph sets this flag, but it refreshes all graphs in both modules so
        // the same column is highlighted everywhere.
        if (shouldDrawSignalNumbers)
        {
            foreach (var graph in LevelManager.manager.finalInputModule.waveformGraphs)
            {
                graph.drawSignalValueNumbers();
            }
            foreach (var graph in LevelManager.manager.finalOutputModule.waveformGraphs)
            {
                graph.drawSignalValueNumbers();
            }
        }

        //Moving playback head
        Vector3 headPos = playbackHead.rectTransform.localPosition;
        // Column width times counter; e.g. a width of 500 with 50 steps gives 10 units per step,
        // so a counter of 7 puts the head at 70.
        headPos.x = LevelManager.manager.timestepCounter * (GetComponent<RectTransform>().sizeDelta.x / noOfTimeSteps);
        if (LevelManager.manager.playbackState == PlaybackState.playing)
        {
            // While the stability reset counter is positive, the head jumps a full column ahead
            // instead of interpolating.
            if (LevelManager.manager.getStabilityResetCtr() > 0)
            {
                headPos.x += (GetComponent<RectTransform>().sizeDelta.x / noOfTimeSteps);
            }
            else
            {
                // Otherwise it moves by the elapsed fraction of the tick; halfway through a tick
                // adds 5 units in the example above.
                headPos.x +=
                    (LevelManager.manager.tickTimer / LevelManager.manager.tickTime) *
                    (GetComponent<RectTransform>().sizeDelta.x / noOfTimeSteps);
            }
        }
        playbackHead.rectTransform.localPosition = headPos;
    }

    public void drawSignalValueNumbers()
    {
        // Resets every label and alpha first, so only the current column stays highlighted.
        hideSignalValueNumbers();
        // The rect width is in canvas units, so it is scaled by the canvas scale factor to compare
        // with the mouse position in pixels.
        float width = (transform.GetComponentInParent<Canvas>().scaleFactor * GetComponent<RectTransform>().rect.width) / noOfTimeSteps;
        // Floors the mouse offset to a column, e.g. 37 pixels with 10-pixel columns gives column
        // 3; a negative result means the mouse is left of the graph.
        int timestep = Mathf.FloorToInt((Input.mousePosition - transform.position).x / width);
        if (timestep < 0) return;
        // These bounds checks let columns past the end of either signal be hovered without error.
        if (timestep < signalTexts.Count)
            signalTexts[timestep].SetActive(true);
        if (timestep < secondWaveformTexts.Count)
            secondWaveformTexts[timestep].SetActive(true);

        //waveform alpha
        if (timestep < firstWaveform.Count)
        {
            var col = firstWaveform[timestep].color;
            col.a = 0.5f;
            firstWaveform[timestep].color = col;
        }
        if (timestep < secondWaveform.Count)
        {
            var col = secondWaveform[timestep].color;
            col.a = 0.5f;
            secondWaveform[timestep].color = col;
        }
    }

    private void hideSignalValueNumbers()
    {
        foreach (var txt in signalTexts)
        {
            txt.SetActive(false);
        }
        foreach (var txt in secondWaveformTexts)
        {
            txt.SetActive(false);
        }

        foreach(Image img in firstWaveform)
        {
            var col = img.color;
            col.a = 1.0f;
            img.color = col;
        }
        foreach(Image img in secondWaveform)
        {
            var col = img.color;
            col.a = 1.0f;
            img.color = col;
        }
    }

    public void drawWaveform(List<int> list)
    {
        //Clear
        for (int i = 0; i < transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed while this
            // loop runs; the second waveform's objects are removed too.
            Destroy(transform.GetChild(i).gameObject);
        }
        signalTexts.Clear();
        drawnSignal.Clear();
        firstWaveform.Clear();
        secondWaveform.Clear();
        secondWaveformTexts.Clear();

        float width = (GetComponent<RectTransform>().rect.width) / noOfTimeSteps;
        float height = GetComponent<RectTransform>().rect.height;

        RawImage img = GetComponent<RawImage>();
        var rect = img.uvRect;
        // Sets the UV width to the step count, so a repeating texture tiles once per column.
        rect.width = noOfTimeSteps;
        img.uvRect = rect;
        for (int i = 0; i < list.Count; i++)
        {
            int val = list[i];
            drawnSignal.Add(val);
            //waveform
            var line = Instantiate(linePrefab);
            line.transform.SetParent(this.transform, false);
            line.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            Vector2 pos = line.GetComponent<RectTransform>().anchoredPosition;            
            pos.x = width * i;
            // Maps -100..100 from the bottom (-height) to the top (0); e.g. 0 lands at -height/2
            // and 50 at -height/4. Mathf.Lerp clamps, so values outside the range sit at the edge.
            pos.y = Mathf.Lerp(-height, 0, (val + 100f) / 200.0f);
            line.GetComponent<RectTransform>().anchoredPosition = pos;
            firstWaveform.Add(line.GetComponent<Image>());

            //number label
            var txt = Instantiate(textPrefab);
            txt.SetActive(false);
            txt.transform.SetParent(this.transform, false);
            txt.GetComponent<TextMeshProUGUI>().text = "" + val;
            // Labels sit at mid-height, shifted half a column to centre them.
            pos.y = Mathf.Lerp(-height, 0, 0.5f);
            pos.x += width / 2.0f;
            txt.GetComponent<RectTransform>().anchoredPosition = pos;
            signalTexts.Add(txt);
        }
    }
        
    public void addToSecondWaveform(int val)
    {
        float width = (GetComponent<RectTransform>().rect.width) / noOfTimeSteps;
        float height = GetComponent<RectTransform>().rect.height;

        //waveform
        int index = secondWaveform.Count;
        Color color = Color.green;
        GameObject line = null;
        // Index is the count of bars so far; any value past the end of the reference is drawn as
        // wrong.
        if (index < drawnSignal.Count && val == drawnSignal[index])
            line = Instantiate(correctSignalLinePrefab);
        else
        {
            line = Instantiate(wrongSignalLinePrefab);
            color = Color.red;
        }
        // The clamp to 0 runs after the comparison, so the match is decided on the unclamped
        // value.
        if (val < -100 || val > 100) val = 0;
        secondWaveform.Add(line.GetComponent<Image>());
        line.transform.SetParent(this.transform, false);
        line.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        Vector2 pos = line.GetComponent<RectTransform>().anchoredPosition;
        pos.x = width * (index);
        pos.y = Mathf.Lerp(-height, 0, (val + 100) / 200.0f);
        line.GetComponent<RectTransform>().anchoredPosition = pos;

        //number label
        var txt = Instantiate(textPrefab);
        txt.SetActive(false);
        txt.transform.SetParent(this.transform, false);
        txt.GetComponent<TextMeshProUGUI>().text = "" + val;
        txt.GetComponent<TextMeshProUGUI>().color = color;
        // Placed lower than the reference labels so the two do not overlap.
        pos.y = Mathf.Lerp(-height, 0, 0.2f);
        pos.x += width / 2.0f;
        txt.GetComponent<RectTransform>().anchoredPosition = pos;
        secondWaveformTexts.Add(txt);
    }

    /// <summary>
    /// Removes only the overlay; drawnSignal is kept, so new values are still compared with the
    /// same reference.
    /// </summary>
    public void clearSecondWaveform()
    {
        foreach (var wave in secondWaveform)
        {
            Destroy(wave.gameObject);
        }
        foreach (var txt in secondWaveformTexts)
        {
            Destroy(txt);
        }
        secondWaveform.Clear();
        secondWaveformTexts.Clear();
    }

    public void OnPointerEnter(PointerEventData data)
    {
       shouldDrawSignalNumbers = true;
    }

    public void OnPointerExit(PointerEventData data)
    {
        // Update stops refreshing once this is false, so the last highlighted column is hidden on
        // every graph here.
        shouldDrawSignalNumbers = false;
        foreach (var graph in LevelManager.manager.finalInputModule.waveformGraphs)
        {
            graph.hideSignalValueNumbers();
        }
        foreach (var graph in LevelManager.manager.finalOutputModule.waveformGraphs)
        {
            graph.hideSignalValueNumbers();
        }
    }

    public void toggleHeaderUnderline(bool state)
    {
        if (state)
        {
            // Bit operations add or remove only the underline and keep the other font styles.
            headerText.fontStyle |= FontStyles.Underline;
        }
        else
        {
            headerText.fontStyle &= ~FontStyles.Underline;
        }
    }

    public void OnPointerClick(PointerEventData data)
    {
        // Works only while playback is stopped: it clears the input module's history and plays a
        // button sound.
        if (LevelManager.manager.playbackState == PlaybackState.stopped)
        {
            LevelManager.manager.finalInputModule.clearHistory();
            AudioManager.manager.playButtonPress(1);
        }
    }
}
