/*
 * Manages one row of a rack. Its children are modules and one-unit rail placeholders, and each
 * child has a ModuleInterfacingHandler. In edit mode, Update derives the row's unit count from its
 * width at 30 per unit. In play mode, Start adds rails until modules and rails fill that count.
 * Rails are added and removed through a pool kept by the level manager, so placing a module can
 * swap rails for it. The space queries count a module by its rackUnits and a rail as one unit.
 * findNearestAvailableSpace picks a sibling index near a target where a module of a given size
 * fits.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class RackRow : MonoBehaviour
{
    public const int rackUnitSize = 30;
    public int noOfRackUnits; 
    public GameObject railObject;

    // Start is called before the first frame update
    void Start()
    {
        if (Application.isPlaying) {
            fillRackUnits();
        }
    }

    public void fillRackUnits() {
        // Fills only the gap. For example, 10 units with one 3-unit module and 2 rails already
        // present adds 5 rails.
        int remainingSpace = noOfRackUnits - getUnpopulatedRackUnits();
        for (int i = 0; i < remainingSpace; i++) {
            GameObject rail = Instantiate(railObject);
            rail.transform.SetParent(this.transform, false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (! Application.isPlaying) {
            // Edit mode only: a row 320 wide gives floor(320 / 30) = 10 units.
            noOfRackUnits = Mathf.FloorToInt(GetComponent<RectTransform>().rect.width / rackUnitSize);
        }
    }

    public void clearRailUnits() {
        foreach (ModuleInterfacingHandler mih in transform.GetComponentsInChildren<ModuleInterfacingHandler>()) {
            if (mih.isRail) {
                // Destroy works only in play mode, so the editor path removes rails with
                // DestroyImmediate.
                if (Application.isPlaying) {
                    GameObject.Destroy(mih.gameObject);
                } else {
                    GameObject.DestroyImmediate(mih.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Sums module sizes only; rails add nothing.
    /// </summary>
    public int getUsedRackUnits() {
        int counter = 0;
        foreach (ModuleInterfacingHandler mih in transform.GetComponentsInChildren<ModuleInterfacingHandler>()) {
            if (!mih.isRail) {
                counter += mih.rackUnits;
            } 
        }

        return counter;
    }

    /// <summary>
    /// Like getUsedRackUnits, but counts only modules marked deletable.
    /// </summary>
    public int getPlayerUsedRackUnits() {
        int counter = 0;
        foreach (ModuleInterfacingHandler mih in transform.GetComponentsInChildren<ModuleInterfacingHandler>())
        {
            if (!mih.isRail && mih.deletable)
            {
                counter += mih.rackUnits;
            }
        }

        return counter;
    }

    /// <summary>
    /// Counts every occupied unit: each module's size plus one for each rail.
    /// </summary>
    int getUnpopulatedRackUnits() {
        int counter = 0; 
        foreach (ModuleInterfacingHandler mih in transform.GetComponentsInChildren<ModuleInterfacingHandler>()) {
            if (!mih.isRail) {
                counter += mih.rackUnits;
            } else {
                counter++;
            }
        }

        return counter;
    }

    /// <summary>
    /// Rails do not count as used, so the units they hold are reported as remaining.
    /// </summary>
    public int getRemainingRackUnits() {
        return noOfRackUnits - getUsedRackUnits();
    }

    public void addRailObjects(int units, int pos = -1) {
        for (int i = 0; i < units; i++) {
            GameObject rail = null;
            // A pooled rail from the level manager is reused before a new one is instantiated.
            rail = LevelManager.manager.getRailObject();
            if (rail == null) {
                rail = Instantiate(railObject);
            }
            rail.transform.SetParent(this.transform, false);
            // With a position, each new rail is inserted at that index, so earlier inserts move
            // right; without one, rails are appended.
            if (pos >= 0) {
                rail.transform.SetSiblingIndex(pos);
            }
        }
    }

    /// <summary>
    /// Counts the free units in the run of rails around index, treating ignoreMod as free and
    /// adding its full size. For example, with children rail, module, rail, rail, rail, module and
    /// index 3, start stops at 1, end stops at 5, and the count is 3.
    /// </summary>
    public int getAvailableSpaceAtIndex(int index, ModuleInterfacingHandler ignoreMod = null) {
        int start = index;
        int end = index;
        int avail = 0;

        //determine pos of module before and after target index
        while (start >= 0 && (transform.GetChild(start).GetComponent<ModuleInterfacingHandler>().isRail || (ignoreMod != null && transform.GetChild(start) == ignoreMod.transform)))
        {
            start--;
        }
        while (end < transform.childCount && (transform.GetChild(end).GetComponent<ModuleInterfacingHandler>().isRail || (ignoreMod != null && transform.GetChild(end) == ignoreMod.transform)))
        {
            end++;
        }

        // Only children strictly between the two bounding modules are counted.
        for (int i = start+1; i < end; i++) {
            if (transform.GetChild(i).GetComponent<ModuleInterfacingHandler>().isRail) {
                avail++;
            } else if(ignoreMod != null && transform.GetChild(i) == ignoreMod.transform) {
                avail += ignoreMod.rackUnits;
            }
        }

        Debug.Log("start index: " + start + ", end index: " + end + ", avail space: " + avail);
        return avail;
    }

    public int findNearestAvailableSpace(int targetIndex, int ru, ModuleInterfacingHandler ignore) {

        //Regions of free rails, represented as (x,y) indicies
        List<Vector2Int> regions = new List<Vector2Int>();

        //Create regions by checking for rails
        for (int i = 0; i < transform.childCount; i++)
        {
            // Each region is a half-open range [x, y) of consecutive free children, where the
            // ignored module also counts as free.
            ModuleInterfacingHandler mihCurr = transform.GetChild(i).GetComponent<ModuleInterfacingHandler>();
            //search for start of a free region
            if (mihCurr.isRail || mihCurr == ignore)
            {
                //loop for the end index where the next module is found
                bool foundRailEnd = false;
                for (int j = i; j < transform.childCount; j++)
                {
                    ModuleInterfacingHandler mih = transform.GetChild(j).GetComponent<ModuleInterfacingHandler>();
                    if (!mih.isRail && mih != ignore)
                    {
                        //add region indicies to list
                        regions.Add(new Vector2Int(i, j));
                        // Moving i to the module that ends the region makes the outer loop resume
                        // just past it.
                        i = j;
                        foundRailEnd = true;
                        break;
                    }
                }
                //if the loop exits, it implies no modules till the end. We just add the remaining
                //to list
                if (!foundRailEnd)
                {
                    // A free run that reaches the end of the row closes at childCount and ends the
                    // scan.
                    regions.Add(new Vector2Int(i, transform.childCount));
                    break;
                }
            }
        }

        string x = "";
        for (int i = 0; i < regions.Count; i++) {
            x += "(" + regions[i].x + "," + regions[i].y + "), ";
        }

        // The list is walked backwards so removals do not shift the entries still to be checked. A
        // region is dropped when its units, counting the ignored module at its size, are fewer
        // than ru.
        for (int i = regions.Count - 1; i >= 0; i--) {
            int rackUnitCount = 0;
            for (int j = regions[i].x; j < regions[i].y; j++) {

                if (!transform.GetChild(j).GetComponent<ModuleInterfacingHandler>().isRail) {
                    rackUnitCount += transform.GetChild(j).GetComponent<ModuleInterfacingHandler>().rackUnits;
                } else {
                    rackUnitCount++;
                }
            }
            if (rackUnitCount < ru) {
                regions.Remove(regions[i]);
            }
        }

        //find closest x to target index first. move on if no such region found
        Vector2Int regionClosestX = new Vector2Int(-1, -1);
        // A region that contains targetIndex wins outright. Otherwise the region whose start or
        // end lies nearest to targetIndex is chosen, and the earlier region keeps a tie.
        int minDist = -1;
        foreach(Vector2Int region in regions) {
            if (targetIndex >= region.x && targetIndex < region.y) {
                regionClosestX = region;
                break;
            } else if (regionClosestX.x == -1) {
                regionClosestX = region;
                minDist = Mathf.Min(Mathf.Abs(regionClosestX.x - targetIndex), Mathf.Abs(regionClosestX.y - targetIndex));
            } else if (Mathf.Min(Mathf.Abs(region.x - targetIndex), Mathf.Abs(region.y - targetIndex)) < minDist) {
                minDist = Mathf.Min(Mathf.Abs(region.x - targetIndex), Mathf.Abs(region.y - targetIndex));
                regionClosestX = region;
            }
        }

        // -1 when no region is large enough.
        if (regionClosestX.x == -1) {
            //fail: target index is out of bounds for other free spaces. Try next iteration on other racks
            return -1;
        }

        // Example: with regions (0,3) and (6,10) and target 4, (0,3) is chosen because its end
        // lies at distance 1, and the result is 2, its last index.
        if (targetIndex >= regionClosestX.x && targetIndex < regionClosestX.y) {
            //if targetIndex is within bounds: return the targetindex
            return targetIndex;
        } else if (targetIndex < regionClosestX.x){
            //if targetIndex is smaller than bounds: return start of region
            return regionClosestX.x;
        } else if (targetIndex > regionClosestX.y)
        {
            //if targetindex is greater than bounds: return end of region-1
            return regionClosestX.y-1;
        } else if (ignore.currRow == this) {
            // This branch is reached only when targetIndex equals the region's exclusive end. If
            // the ignored module is in this row, its current index is returned.
            return ignore.transform.GetSiblingIndex();
        } else {
            return targetIndex;
        }
    }

    public void removeRailObjects(int units, int pos = -1) {

        // A pos of -1 skips the search below and removes rails from the end of the row.
        bool isFree = false;
        if (pos == -1) {
            isFree = true;
        }

        // Walks left from pos over rails to the first rail of its run. Landing on a module steps
        // one place back to the right; reaching index 0 stops the walk there unless child 0 is a
        // module.
        while (isFree || pos >= 0)
        {
            Transform curr = null;
            ModuleInterfacingHandler mih = null;
            if (pos >= 0) {
                curr = transform.GetChild(pos);
            }
            if (curr == null) {
                pos = -1;
                break;
            }
            mih = curr.GetComponent<ModuleInterfacingHandler>();
            if (mih == null) {
                pos = -1;
                break;
            }
            if (mih.isRail)
            {
                pos--;
                if (pos == 0)
                {
                    if (!transform.GetChild(pos).GetComponent<ModuleInterfacingHandler>().isRail)
                    {
                        pos++;
                    }
                    break;
                }
            }
            else
            {
                pos++;
                break;
            }
        }

        Debug.Log(pos);

        int i = 0;

        // Removes one rail per pass until units rails are gone. A removed rail leaves the row, so
        // the next child moves into the same index; a pos outside the row falls back to the last
        // child.
        while (true)
        {
            Transform curr = null;
            ModuleInterfacingHandler mih = null;
            if (pos >= 0 && pos < transform.childCount)
            {
                curr = transform.GetChild(pos);
            }
            else
            {
                curr = transform.GetChild(transform.childCount - 1);
            }
            mih = curr.GetComponent<ModuleInterfacingHandler>();
            if (mih.isRail) {
                // Moving the rail to the row's parent and into the manager's pool lets
                // addRailObjects reuse it later.
                mih.transform.SetParent(transform.parent);
                LevelManager.manager.storeRailObject(mih.gameObject);
                i++;
                if (i >= units)
                {
                    break;
                }
            } else {
                //backtrack until the nonrail module is no longer unreachable
                if (pos == 0 && transform.childCount > 1 && transform.GetChild(1).GetComponent<ModuleInterfacingHandler>().isRail)
                {
                    while (pos + 1 < transform.childCount && transform.GetChild(pos + 1).GetComponent<ModuleInterfacingHandler>().isRail)
                    {
                        pos++;
                    }
                }
                else if(pos > 0)
                {
                    // A module found at any later index restarts the removal from the row's last
                    // child.
                    pos = -1;
                }
                else
                {
                    // Otherwise the row is scanned from the end for its last rail. If none
                    // remains, removal stops having taken fewer than units rails.
                    int childCount = 0;
                    childCount = transform.childCount-1;
                    for (; childCount >= 0; childCount--) {
                        Transform currCell = null;
                        ModuleInterfacingHandler modCell = null;
                        currCell = transform.GetChild(childCount);
                        if (currCell == null) {
                            return;
                        }
                        modCell = currCell.GetComponent<ModuleInterfacingHandler>();
                        if (modCell == null) {
                            return;
                        }
                        if (modCell.isRail)
                        {
                            pos = childCount;
                            break;
                        }
                    }
                    if (childCount == -1)
                    {
                        Debug.Log("Unable to remove enough rails" + childCount);
                        break;
                    }
                }
            }
        }
    }
}
