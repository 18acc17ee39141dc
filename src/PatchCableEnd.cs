/*
 * Pins one end of a patch cable to its jack and handles teardown and hover highlighting. Each
 * frame a plugged-in end moves onto its jack's position. destroyCable disconnects the jacks at
 * both ends, removes the parent PatchCable from the level manager's list and destroys the parent,
 * which takes both ends with it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PatchCableEnd : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    // Keeps track of the Patch Jack that this Patch Cable end is connected to.
    public Jack patchPoint;

    public PatchCableEnd otherEnd;
    public PatchCable cable;
    private void Start(){
        cable = transform.parent.GetComponent<PatchCable>();
    }

    // Update is called once per frame
    void Update()
    {
        updatePosition();
    }

    public void updatePosition(){
        if(patchPoint != null){
            transform.position = patchPoint.transform.position;
        }
    }
    public void destroyCable(){
        if(patchPoint != null){
            patchPoint.disconnect();
        }
        // otherEnd must be assigned before this runs.
        if(otherEnd.patchPoint != null){
            otherEnd.patchPoint.disconnect();
        }
        LevelManager.manager.removePatchCableFromList(cable);
        Destroy(transform.parent.gameObject);  
    }
    public void OnPointerEnter(PointerEventData data){
        if (patchPoint == null) {
			return;
		}
		LevelManager.manager.targetHighlight1 = GetComponent<RectTransform> ();
		LevelManager.manager.targetHighlight2 = otherEnd.GetComponent<RectTransform> ();
    }
    public void OnPointerExit(PointerEventData data){
        // Resets only if this end set the first highlight, so it leaves alone a highlight another
        // end has since claimed.
        if (LevelManager.manager.targetHighlight1 != GetComponent<RectTransform> ()) {
			return;
		}
		if (patchPoint == null) {
			return;
		}
		LevelManager.manager.targetHighlight1 = patchPoint.GetComponent<RectTransform> ();
		LevelManager.manager.targetHighlight2 = null;
    }
}
