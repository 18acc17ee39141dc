/*
 * Lets the player rearrange modules in rack rows by dragging, and passes jack and knob hover
 * events on to the module's ModuleBase. A row's children are modules and rail pieces, and a module
 * takes up rackUnits of width. OnDrag picks the row under the cursor, finds an insertion index and
 * moves the module there. It then calls RackRow to add and remove rackUnits rail pieces in the old
 * and new rows. A module dropped outside every row is destroyed in OnEndDrag. Highlight targets on
 * LevelManager are shared with other handlers, so a handler clears them only while it still holds
 * them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Update runs in the editor too, so the width follows rackUnits while a level is being laid out;
/// the Application.isPlaying checks keep drag and hover code out of edit mode.
/// </summary>
[ExecuteInEditMode]
public class ModuleInterfacingHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Pixels of horizontal pointer movement per drag event that a same-row move toward the cursor
    /// must exceed.
    /// </summary>
    const int DRAG_DELTA_THRESHOLD = 3;

    /// <summary>
    /// Row that holds this module, or null while it is dragged outside every row.
    /// </summary>
    public RackRow currRow;

    /// <summary>
    /// Width in rack units; a rail is forced to 0 here but sized to one unit's width.
    /// </summary>
    public int rackUnits;

    public bool isRail = false;

    public bool positionLocked = false;

    public bool deletable = true;

    public ModuleBase moduleBehaviour;
    
    void Start()
    {
        // Null when the parent has no RackRow component.
        currRow = this.transform.parent.GetComponent<RackRow>();

        if (isRail)
        {
            rackUnits = 0;
        }
    }

    void Awake()
    {
        moduleBehaviour = GetComponent<ModuleBase>();
    }

    void Update()
    {
        if(!Application.isPlaying)
        {
            updateModuleSize();
        }
    }

    public void updateModuleSize()
    {
        if (isRail)
        {
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, RackRow.rackUnitSize);
            rackUnits = 0;
            return;
        }

        // e.g. 3 units give a width of 3 * rackUnitSize.
        GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rackUnits * RackRow.rackUnitSize);
    }

    public void OnBeginDrag(PointerEventData data)
    {
        if (isRail)
        {
            return;
        }

        if(positionLocked)
        {
            return;
        }

        if(LevelManager.manager.playbackState != PlaybackState.stopped)
        {
            // A drag during playback shows the pause indicator instead of moving anything.
            LevelManager.manager.pauseIndicator.gameObject.SetActive(true);
            return;
        }

        if (LevelManager.manager.currHeldPatchCableEnd != null || LevelManager.manager.rackLocked || LevelManager.manager.levelCompleted)
        {
            return;
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (isRail)
        {
            return;
        }
        
        //do not highlight self if moudle position is Locked or rack locked or is playing
        if(positionLocked || LevelManager.manager.rackLocked || LevelManager.manager.playbackState != PlaybackState.stopped)
        {
            // A clear colour hides the highlight while the module cannot be moved.
            LevelManager.manager.highlighter1.GetComponent<Image>().color = Color.clear;
        }
        else
        {
            LevelManager.manager.highlighter1.GetComponent<Image>().color = Color.blue;
        }

        if (positionLocked)
        {
            return;
        }

        if (LevelManager.manager.currHeldPatchCableEnd != null || LevelManager.manager.rackLocked || LevelManager.manager.playbackState != PlaybackState.stopped || LevelManager.manager.levelCompleted)
        {
            return;
        }

        if (!Application.isPlaying)
        {
            return;
        }

        // find row cursor is in
        RackRow cursorRow = null;

        // The dragged module takes highlight target 1, which OnEndDrag and OnPointerExit check
        // before clearing it.
        LevelManager.manager.targetHighlight1 = GetComponent<RectTransform>();
        LevelManager.manager.targetHighlight2 = null;

        foreach (RackRow rackRow in LevelManager.manager.rackRows)
        {
            if(RectTransformUtility.RectangleContainsScreenPoint(rackRow.GetComponent<RectTransform>(), data.position))
            {
                // If the cursor is inside several rows, the last one in rackRows wins.
                cursorRow = rackRow;
            }            
        }

        if(cursorRow != null && cursorRow.getRemainingRackUnits() < rackUnits && cursorRow != currRow)
        {
            // A row with fewer free units than this module needs is rejected, unless the module
            // already sits in it.
            cursorRow = null;
        }

        // if not deletable, cannot be dragged outside rows
        if(cursorRow == null && !deletable)
        {
            // A module that can't be deleted stays in its row instead of leaving every row.
            cursorRow = currRow;
        }

        // get ref to previous row
        RackRow nRow = currRow;

        // get ref to idx of where its coming from
        int prevIdx = transform.GetSiblingIndex();

        // now set to curr row
        currRow = cursorRow;

        // if its within a row
        if (currRow != null)
        {
            // find idx to insert thingy
            int insertIdx = 0;

            // convert cursor position to index
            for (insertIdx = 0; insertIdx < currRow.transform.childCount - 1; insertIdx++)
            {
                // The index is the first child whose next sibling lies right of the cursor; e.g. a
                // cursor between children 1 and 2 gives 1, and a cursor past every child gives
                // childCount - 1.
                if (data.position.x < currRow.transform.GetChild(insertIdx + 1).transform.position.x)
                {
                    break;
                }
            }

            // RackRow adjusts the index for a module rackUnits wide.
            insertIdx = currRow.findNearestAvailableSpace(insertIdx, rackUnits, this);
            
            if(nRow == currRow)
            {
                // In the same row, the module moves only if the pointer moved more than
                // DRAG_DELTA_THRESHOLD pixels toward the new index in this event, or if the index
                // is unchanged; e.g. an index right of prevIdx with delta.x 2 does nothing.
                if( (insertIdx > prevIdx && data.delta.x > DRAG_DELTA_THRESHOLD) || 
                    (insertIdx < prevIdx && data.delta.x < -DRAG_DELTA_THRESHOLD) || 
                    (insertIdx == prevIdx))
                {   
                    bool hasMod = false;
                    ModuleInterfacingHandler endRailMod = null;
                    ModuleInterfacingHandler edgeMod = null;

                    // Walks from insertIdx back toward prevIdx, leaving prevIdx out and skipping
                    // rails; endRailMod ends up as the module nearest insertIdx and edgeMod as the
                    // one nearest prevIdx.
                    for(int j = insertIdx; j != prevIdx; j -= (int)Mathf.Sign(insertIdx - prevIdx))
                    {
                        var modul =  currRow.transform.GetChild(j).GetComponent<ModuleInterfacingHandler>();

                        if(modul != this && !modul.isRail)
                        {
                            if(endRailMod == null)
                            {
                                endRailMod = modul;
                            }

                            edgeMod = modul;
                            hasMod = true;
                        }
                    }

                    Debug.Log("start edgeMod: " + ((edgeMod != null) ? edgeMod.gameObject.name : "na"));
                    Debug.Log("end edgeMod: " + ((endRailMod != null) ? endRailMod.gameObject.name : "na"));

                    this.transform.SetParent(currRow.transform);
                    this.transform.SetSiblingIndex(insertIdx);

                    // When real modules lie between the old and new spots, rackUnits rails are
                    // added beside edgeMod and the same count removed at the module's new index,
                    // and the module then steps one index back toward where it came from.
                    if(hasMod)
                    {
                        if(insertIdx > prevIdx)
                        {
                            Debug.Log("hasMod1");
                            currRow.addRailObjects(rackUnits, edgeMod.transform.GetSiblingIndex());
                            currRow.removeRailObjects(rackUnits, transform.GetSiblingIndex());

                            this.transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);
                        }
                        else
                        {
                            Debug.Log("hasMod2");
                            currRow.addRailObjects(rackUnits, edgeMod.transform.GetSiblingIndex() + 1);
                            currRow.removeRailObjects(rackUnits, transform.GetSiblingIndex() - 1);

                            this.transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
                        }
                    }

                    // The arrange sound plays only when the index actually changed.
                    if (prevIdx != insertIdx)
                    {
                        AudioManager.manager.playModuleArrange();
                    }
                }
            }
            // if a different row, handle row swappage type logic
            else
            {
                this.transform.SetParent(currRow.transform);
                this.transform.SetSiblingIndex(insertIdx);

                // When moving into another row, rail removal starts just right of the module if
                // the child rackUnits positions to its right is a rail, else just left of it if
                // its left neighbour is a rail, else at its own index.
                if(transform.GetSiblingIndex() + rackUnits < currRow.transform.childCount && 
                    currRow.transform.GetChild(transform.GetSiblingIndex() + rackUnits).GetComponent<ModuleInterfacingHandler>().isRail)
                {
                    Debug.Log("Rail Remove 2 " + currRow.transform.GetChild(transform.GetSiblingIndex() + 1).name);
                    currRow.removeRailObjects(rackUnits, transform.GetSiblingIndex() + 1);
                }
                else if (transform.GetSiblingIndex() > 0 && 
                    currRow.transform.GetChild(transform.GetSiblingIndex() - 1).GetComponent<ModuleInterfacingHandler>().isRail)
                {
                    Debug.Log("Rail Remove 1 " + currRow.transform.GetChild(transform.GetSiblingIndex() - 1).name);
                    currRow.removeRailObjects(rackUnits, transform.GetSiblingIndex() - 1);
                }
                else
                {
                    Debug.Log("Rail Remove 3");
                    currRow.removeRailObjects(rackUnits, transform.GetSiblingIndex());
                }

                // nRow is null when the module was outside every row before this event, so no row
                // gets rails back.
                if (nRow != null)
                {
                    // The row the module left gets rackUnits rails back at its old index.
                    nRow.addRailObjects(rackUnits, prevIdx);
                }

                if (prevIdx != insertIdx)
                {
                    AudioManager.manager.playModuleArrange();
                }
            }
        }
        else
        {
            // Outside every row the module follows the pointer under the rows' shared parent;
            // currRow is now null, so the old row gets its rails back only on the first such
            // event.
            this.transform.SetParent(LevelManager.manager.rackRows[0].transform.parent);
            this.transform.position = data.position;

            if(nRow != null)
            {
                nRow.addRailObjects(rackUnits, prevIdx);
            }
        }
    }

    public void OnEndDrag(PointerEventData data)
    {
        if (isRail)
        {
            return;
        }

        if(positionLocked)
        {
            return;
        }

        LevelManager.manager.highlighter1.GetComponent<Image>().color = Color.blue;

        if (LevelManager.manager.currHeldPatchCableEnd != null || LevelManager.manager.rackLocked || LevelManager.manager.playbackState != PlaybackState.stopped)
        {
            return;
        }

        if(!Application.isPlaying)
        {
            return;
        }

        if (currRow == null)
        {
            this.transform.SetParent(LevelManager.manager.rackRows[0].transform.parent);
            // Dropping outside every row removes the module.
            destroyModule();
        }

        // don't reset highlight target if we're entering another object at this point
        if(LevelManager.manager.targetHighlight1 != GetComponent<RectTransform>())
        {
            return;
        }
        
        LevelManager.manager.targetHighlight1 = null;
        LevelManager.manager.targetHighlight2 = null;
    }

    public void destroyModule()
    {
        // Cables on every jack of the module are destroyed before the module itself is.
        Jack [] jacks = GetComponentsInChildren<Jack>();
        foreach (Jack j in jacks)
        {
            if(j.patchEnd)
            {
                j.patchEnd.destroyCable();
            }
        }

        Destroy(this.gameObject);
        AudioManager.manager.playModuleDestroy();
    }

    public void OnPointerEnter(PointerEventData data)
    {
        if(!Application.isPlaying)
        {
            return;
        }
        
        if (isRail)
        {
            return;
        }

        // Hovering always takes highlight target 1, but the highlight colour shows only when the
        // module can be moved.
        LevelManager.manager.targetHighlight1 = GetComponent<RectTransform>();
        LevelManager.manager.targetHighlight2 = null;

        if (positionLocked || LevelManager.manager.rackLocked || LevelManager.manager.playbackState != PlaybackState.stopped)
        {
            LevelManager.manager.highlighter1.GetComponent<Image>().color = Color.clear;
            return;
        }

        LevelManager.manager.highlighter1.GetComponent<Image>().color = Color.blue;
    }

    public void OnPointerExit(PointerEventData data)
    {
        if(!Application.isPlaying)
        {
            return;
        }
        
        if (isRail)
        {
            return;
        }

        // don't reset highlight target if we're entering another object at this point
        if(LevelManager.manager.targetHighlight1 != GetComponent<RectTransform>())
        {
            return;
        }
        
        LevelManager.manager.targetHighlight1 = null;
        LevelManager.manager.targetHighlight2 = null;

        // Both highlighter images are cleared, because this handler also reset target 2.
        LevelManager.manager.highlighter1.GetComponent<Image>().color = Color.clear;
        LevelManager.manager.highlighter2.GetComponent<Image>().color = Color.clear;
    }

    public void onJackEnter(Jack jack)
    {
        // Jack and knob events are passed on only in play mode and only when the object has a
        // ModuleBase.
        if (moduleBehaviour && Application.isPlaying)
        {
            moduleBehaviour.onJackEnter(jack);
        }
    }

    public void onJackExit(Jack jack)
    {
        if (moduleBehaviour && Application.isPlaying)
        {
            moduleBehaviour.onJackExit(jack);
        }
    }

    public void onControlEnter(Knob knob)
    {
        if (moduleBehaviour && Application.isPlaying)
        {
            moduleBehaviour.onControlEnter(knob);
        }
    }

    public void onControlExit(Knob knob)
    {
        if (moduleBehaviour && Application.isPlaying)
        {
            moduleBehaviour.onControlExit(knob);
        }
    }
}
