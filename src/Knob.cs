/*
 * Implements a rotary UI control whose state is a normalized position, currPos, from 0 to 1,
 * mapped linearly onto minVal..maxVal for readers through getCurrValue (rounded) and
 * getCurrFloatValue. The position changes by drag, scroll wheel, double-click to center or typing
 * into an optional input field; each path clamps it, then updateRotation snaps it to detents or to
 * the center and turns the indicator graphic. Edits are accepted only while playback is stopped
 * and LevelManager neither locks controls nor marks the level complete. Hover events route through
 * the parent module and steer the LevelManager highlight. ExecuteInEditMode lets Update redraw the
 * rotation in the editor, while the pointer handlers return early there.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

[ExecuteInEditMode]
public class Knob : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IScrollHandler
{
    public bool debugTextOn = true, showFloatDebugText = false;
    public ModuleInterfacingHandler parentModule;
    /// <summary>
    /// These are the indicator's z angles in degrees for currPos 0 and currPos 1, and the defaults
    /// sweep 300 degrees from +150 to -150.
    /// </summary>
    public float indicatorMinAngle = 150, indicatorMaxAngle = -150;
    [Range(0, 1)]
    public float currPos = 0.5f;
    public GameObject indicator, knobBase, shadow;
    public float minVal = -100.0f, maxVal = 100.0f;
    public TMP_InputField inputField;
    public TextMeshProUGUI minText, maxText;
    public TextMeshProUGUI debugText;
    public bool rotateBase = false;
    /// <summary>
    /// Above 1, detents splits the range into that many evenly spaced stops, and 0 or 1 leaves
    /// dragging continuous.
    /// </summary>
    public int detents = 0;
    public float centerDetentThreshold = 0.1f;
    public bool centerDetent = false;
    public float mouseDeltaMultiplier = 1.0f;
    public bool doubleClickToCenter = false;
    /// <summary>
    /// Holds drag movement not yet applied to currPos, which keeps building until a detent step or
    /// the center release is reached.
    /// </summary>
    private float deltaAccum = 0.0f;

    // Start is called before the first frame update
    void Start()
    {
        if (!debugTextOn && debugText)
        {
            debugText.gameObject.SetActive(false);
        }
        // Unlike Jack, which searches every ancestor, the knob takes its handler from the direct
        // parent only.
        parentModule = transform.parent.GetComponent<ModuleInterfacingHandler>();
        if (minText)
        {
            if (showFloatDebugText)
            {
                minText.text = minVal.ToString();
            }
            else
            {
                minText.text = ((int) minVal).ToString();
            }
        }
        if (maxText)
        {
            if (showFloatDebugText)
            {
                maxText.text = maxVal.ToString();
            }
            else
            {
                maxText.text = ((int) maxVal).ToString();
            }
        }
    }

    public void updateRotation()
    {
        if (detents > 1)
        {
            // With 5 detents, currPos 0.6 gives 0.6 * 4 = 2.4, which rounds to 2, so currPos
            // becomes 2 / 4 = 0.5.
            int roundVal = Mathf.RoundToInt(currPos * (detents - 1));
            currPos = (float) roundVal / (detents - 1);
        }

        // This runs after detent snapping, so a stop that lies within the threshold of center is
        // pulled to exactly 0.5.
        if (centerDetent && Mathf.Abs(currPos - 0.5f) <= centerDetentThreshold)
        {
            currPos = 0.5f;
        }

        Vector3 rot = indicator.transform.localRotation.eulerAngles;
        // With the default angles, currPos 0.5 lands at 0 degrees and 0.25 lands at 75 degrees.
        rot.z = Mathf.Lerp(indicatorMinAngle, indicatorMaxAngle, currPos);
        indicator.transform.localEulerAngles = rot;
        if (rotateBase)
        {
            knobBase.transform.localEulerAngles = rot;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (debugTextOn && debugText)
        {
            if (showFloatDebugText)
            {
                debugText.text = getCurrFloatValue().ToString();
            }
            else
            {
                debugText.text = getCurrValue().ToString();
            }
        }

        // The field is refreshed from the knob unless the user is typing, so text in progress is
        // not overwritten.
        if (inputField && !inputField.isFocused)
        {
            updateInputField();
        }

        // In edit mode this keeps the graphic in step with a currPos changed in the inspector.
        if (!Application.isPlaying)
        {
            updateRotation();
        }

        // The input field and the range labels show only while playback is stopped, the only state
        // in which edits are accepted.
        if (inputField)
        {
            if (LevelManager.manager.playbackState == PlaybackState.stopped)
            {
                inputField.gameObject.SetActive(true);
                if (minText)
                {
                    minText.gameObject.SetActive(true);
                }
                if (maxText)
                {
                    maxText.gameObject.SetActive(true);
                }
            }
            else
            {
                inputField.gameObject.SetActive(false);
                if (minText)
                {
                    minText.gameObject.SetActive(false);
                }
                if (maxText)
                {
                    maxText.gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // Dragging during playback does not change the value; it only shows LevelManager's pause
        // indicator.
        if (LevelManager.manager.playbackState != PlaybackState.stopped)
        {
            LevelManager.manager.pauseIndicator.gameObject.SetActive(true);
        }
        else
        {
            if (LevelManager.manager.controlsLocked || LevelManager.manager.levelCompleted)
            {
                return;
            }

            LevelManager.manager.targetHighlight1 = GetComponent<RectTransform>();
            LevelManager.manager.targetHighlight2 = null;

            // Horizontal and vertical movement both count, with 300 pixels making a full sweep at
            // multiplier 1, so a 30-pixel rightward drag adds 0.1.
            deltaAccum += mouseDeltaMultiplier * (((data.delta.x / 300.0f) + (data.delta.y / 300.0f)));

            // Movement is applied only once it covers a detent step, such as 0.2 for 5 detents.
            // With centerDetent on and the knob at center, it must also exceed the threshold,
            // which makes the center sticky; until then it keeps accumulating.
            if (((detents > 1 && Mathf.Abs(deltaAccum) >= 1f/detents) || detents <= 1) && (!centerDetent || Mathf.Abs(currPos - 0.5f) > centerDetentThreshold || Mathf.Abs(deltaAccum) > centerDetentThreshold))
            {
                AudioManager.manager.playKnobDetent(-1);
                currPos += deltaAccum;
                deltaAccum = 0;
            }

            // Clamping before updateRotation lets the detent rounding see a position within 0 to
            // 1.
            if (currPos < 0)
            {
                currPos = 0;
            }
            if (currPos > 1)
            {
                currPos = 1;
            }

            updateRotation();
        }
    }

    public void OnScroll(PointerEventData data)
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (LevelManager.manager.controlsLocked || (LevelManager.manager.playbackState != PlaybackState.stopped || LevelManager.manager.levelCompleted))
        {
            return;
        }

        if (data.scrollDelta.y > 0)
        {
            AudioManager.manager.playKnobDetent(-1);
            // Each scroll notch moves one detent gap, such as 0.25 for 5 detents.
            if (detents > 0)
            {
                currPos += (1f / Mathf.Max(1, detents - 1));
            }
            else if (detents <= 0)
            {
                // Without detents a notch moves 1 / (|minVal| + |maxVal|), which is one unit of
                // value for the default -100..100 range.
                currPos += (1f / (Mathf.Abs(minVal) + Mathf.Abs(maxVal)));
            }
        }
        else if (data.scrollDelta.y < 0)
        {
            AudioManager.manager.playKnobDetent(-1);
            if (detents > 0)
            {
                currPos -= (1f / Mathf.Max(1, detents - 1));
            }
            else if (detents <= 0)
            {
                currPos -= (1f / (Mathf.Abs(minVal) + Mathf.Abs(maxVal)));
            }
        }
        currPos = Mathf.Clamp(currPos, 0, 1);
        updateRotation();
    }

    public void OnEndDrag(PointerEventData data)
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (LevelManager.manager.controlsLocked || (LevelManager.manager.playbackState != PlaybackState.stopped || LevelManager.manager.levelCompleted))
        {
            return;
        }
        // Clearing leftover movement keeps it from carrying into the next drag.
        deltaAccum = 0;
        // The highlight is left alone if another element took it during the drag.
        if (LevelManager.manager.targetHighlight1 != GetComponent<RectTransform>())
        {
            return;
        }

        LevelManager.manager.targetHighlight1 = null;
        LevelManager.manager.targetHighlight2 = null;
    }

    private void OnMouseEnter()
    {
        if (!Application.isPlaying)
        {
            return;
        }
    }

    public void OnPointerEnter(PointerEventData data)
    {
        if (!Application.isPlaying)
        {
            return;
        }
        parentModule.onControlEnter(this);
        LevelManager.manager.targetHighlight1 = GetComponent<RectTransform>();
        LevelManager.manager.targetHighlight2 = null;
        // When edits are not allowed, the highlight target still moves but is drawn transparent.
        if (LevelManager.manager.controlsLocked || LevelManager.manager.playbackState != PlaybackState.stopped)
        {
            LevelManager.manager.highlighter1.GetComponent<Image>().color = Color.clear;
        }
        else
        {
            LevelManager.manager.highlighter1.GetComponent<Image>().color = Color.blue;
        }
    }

    public void OnPointerExit(PointerEventData data)
    {
        if (!Application.isPlaying)
        {
            return;
        }
        parentModule.onControlExit(this);
        // The highlight goes back to the module only if this knob still owns it, and then the
        // module's hover is re-entered.
        if (LevelManager.manager.targetHighlight1 != GetComponent<RectTransform>())
        {
            return;
        }

        LevelManager.manager.targetHighlight1 = parentModule.GetComponent<RectTransform>();
        LevelManager.manager.targetHighlight2 = null;

        parentModule.OnPointerEnter(data);
    }

    public int getCurrValue()
    {
        // With the range -100..100, currPos 0.25 gives -50 and 0.8 gives 60.
        return Mathf.RoundToInt(Mathf.Lerp(minVal, maxVal, currPos));
    }

    public float getCurrFloatValue()
    {
        return Mathf.Lerp(minVal, maxVal, currPos);
    }

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (LevelManager.manager.controlsLocked || (LevelManager.manager.playbackState != PlaybackState.stopped || LevelManager.manager.levelCompleted))
        {
            return;
        }

        // A clickCount of 2 or more resets the knob to center whether or not centerDetent is set.
        if (pointerEventData.clickCount >= 2 && doubleClickToCenter)
        {
            currPos = 0.5f;
            AudioManager.manager.playKnobDetent(-1);
            updateRotation();
        }
    }

    public void onInputField(string str)
    {
        float val = 0;
        try
        {
            // Text that fails to parse as a number leaves val at 0, which the clamp below then
            // fits into the range.
            val = float.Parse(str);
        }
        catch (System.FormatException)
        {
        }

        // Taking the true bounds lets the clamp work even when minVal exceeds maxVal on an
        // inverted knob.
        float absMin = Mathf.Min(minVal, maxVal);
        float absMax = Mathf.Max(minVal, maxVal);

        if (val < absMin)
        {
            val = absMin;
        }
        if (val > absMax)
        {
            val = absMax;
        }

        // This is the inverse of getCurrFloatValue: with -100..100, typing 50 gives (50 + 100) /
        // 200 = 0.75.
        float normalizedVal = (val - minVal)/ (maxVal - minVal);

        currPos = normalizedVal;
        updateRotation();
        // Rewrites the field with the snapped value, for instance after a detent has moved it.
        updateInputField();
        AudioManager.manager.playKnobDetent(-1);
    }

    private void updateInputField()
    {
        if (inputField)
        {
            if (showFloatDebugText)
            {
                inputField.text = getCurrFloatValue().ToString();
            }
            else
            {
                inputField.text = getCurrValue().ToString();
            }
        }
    }
}
