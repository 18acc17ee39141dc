/*
 * Represents one patch socket on a module. On start it finds the nearest ancestor holding a
 * ModuleInterfacingHandler and asks that module's behaviour for the SignalConnection tied to this
 * jack. Each frame it shows a value label only while a cable end is plugged in and playback is not
 * stopped, and it writes the connection's current value into that label. connect and disconnect
 * keep the jack's patchEnd and the cable end's patchPoint pointing at each other, and pointer
 * events move the LevelManager highlight onto the jack or its cable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Jack : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public ModuleInterfacingHandler parentModule;
    public PatchCableEnd patchEnd;

    public Text debugText;
    public Image debugTextBG;

    public SignalConnection connection;
    public bool debugTextOn = true;

    // Start is called before the first frame update
    void Start()
    {
        Transform tr = transform.parent;
        // The loop stops at the first ancestor that has a handler, so it relies on one existing
        // somewhere above the jack.
        while (parentModule == null)
        {
            parentModule = tr.GetComponent<ModuleInterfacingHandler>();
            tr = tr.parent;
        }
        if (parentModule)
        {
            connection = parentModule.moduleBehaviour.getConnectionByJack(this);
        }

        if (!debugTextOn && debugText)
        {
            debugText.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The label is hidden whenever nothing is plugged in or playback is stopped, even when
        // debugTextOn is set.
        if (patchEnd == null || LevelManager.manager.playbackState == PlaybackState.stopped)
        {
            if (debugText)
            {
                debugText.gameObject.SetActive(false);
            }
            if (debugTextBG)
            {
                debugTextBG.gameObject.SetActive(false);
            }
        }
        else if (patchEnd != null && debugTextOn)
        {
            if (debugText)
            {
                debugText.gameObject.SetActive(true);
            }
            if (debugTextBG)
            {
                debugTextBG.gameObject.SetActive(true);
            }
        }

        // If we are in debug mode and have a legit debug text and a connection, show the current value
        if (debugTextOn && debugText && connection != null)
        {
            debugText.text = connection.currValue.value.ToString();
        }
    }

    /// <summary>
    /// Clears both sides of the link so that neither the jack nor the cable end still references
    /// the other.
    /// </summary>
    public void disconnect()
    {
        if (patchEnd != null)
        {
            patchEnd.patchPoint = null;
            patchEnd = null;
        }
    }

    public void connect(PatchCableEnd end)
    {
        // A jack holds at most one cable end, and a second connect is ignored until disconnect
        // clears the first.
        if (patchEnd != null)
        {
            return;
        }

        patchEnd = end;
        end.patchPoint = this;
    }

    private void OnMouseEnter()
    {
        Debug.Log("Test1");
    }

    public void OnPointerEnter(PointerEventData data)
    {
        parentModule.onJackEnter(this);

        // An empty jack highlights itself, while a patched jack highlights both ends of its cable.
        if (patchEnd == null)
        {
            LevelManager.manager.targetHighlight1 = GetComponent<RectTransform>();
            LevelManager.manager.targetHighlight2 = null;
        }
        else
        {
            LevelManager.manager.targetHighlight1 = patchEnd.GetComponent<RectTransform>();
            LevelManager.manager.targetHighlight2 = patchEnd.otherEnd.GetComponent<RectTransform>();
        }
        

        // The highlight targets still move, but they turn transparent while cables are locked or
        // playback is running, so no editing cue shows.
        if (LevelManager.manager.cablesLocked || LevelManager.manager.playbackState != PlaybackState.stopped)
        {
            LevelManager.manager.highlighter1.GetComponent<Image>().color = Color.clear;
            LevelManager.manager.highlighter2.GetComponent<Image>().color = Color.clear;
        }
        else
        {
            LevelManager.manager.highlighter1.GetComponent<Image>().color = Color.blue;
            LevelManager.manager.highlighter2.GetComponent<Image>().color = Color.blue;
        }
    }

    public void OnPointerExit(PointerEventData data)
    {
        parentModule.onJackExit(this);
        if (patchEnd == null)
        {
            // The highlight goes back to the module only if this jack, or its cable end, still
            // owns it, so a newer hover target is not overwritten.
            if (LevelManager.manager.targetHighlight1 == GetComponent<RectTransform>())
            {
                LevelManager.manager.targetHighlight1 = parentModule.GetComponent<RectTransform>();
                LevelManager.manager.targetHighlight2 = null;
            }
        }
        else
        {
            if (LevelManager.manager.targetHighlight1 == patchEnd.GetComponent<RectTransform>())
            {
                LevelManager.manager.targetHighlight1 = parentModule.GetComponent<RectTransform>();
                LevelManager.manager.targetHighlight2 = null;
            }
        }

        // Re-enters the parent module's hover so that the module becomes the hover target again.
        parentModule.OnPointerEnter(data);
    }
}
