/*
 * Slides a module catalog RectTransform up from below when the mouse nears the bottom of the
 * screen and back down when it moves away, easing the catalog's y position every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShowModuleCatalogOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public RectTransform moduleCatalog;
    public float offset = 350.0f;
    private float hiddenPosition;
    private float shownPosition;
    private bool shown;

    // Start is called before the first frame update
    void Start()
    {
        // The position at Start counts as shown; the catalog then starts offset units lower,
        // hidden.
        shownPosition = moduleCatalog.position.y;
        hiddenPosition = moduleCatalog.position.y - offset;
        Vector3 newPos = moduleCatalog.position;
        newPos.y = hiddenPosition;
        moduleCatalog.position = newPos;
    }

    // Update is called once per frame
    void Update()
    {
        // The mouse height decides the state: below 3% of the screen height shows the catalog,
        // above 25% hides it, and in between the current state is kept. The sound plays only on
        // the change from hidden to shown.
        if(Input.mousePosition.y / Screen.height < 0.03) {
            if (!shown) {
                AudioManager.manager.playButtonPress(0);
            }
            shown = true;
        }
        else if (Input.mousePosition.y / Screen.height > 0.25) {
            shown = false;
        }

        Vector3 currentPos = moduleCatalog.position;
        float lerp = 0;

        if(shown) {
            // The blend is t = 1 - distance/offset + deltaTime. With offset 350, a catalog 350
            // away moves by deltaTime of the gap and one 175 away by about half, so it starts
            // slowly and speeds up.
            lerp = Mathf.Abs(shownPosition - currentPos.y) / Mathf.Abs(hiddenPosition - shownPosition);
            currentPos.y = Mathf.Lerp(currentPos.y, shownPosition, 1 - lerp + Time.deltaTime);
            moduleCatalog.position = currentPos;
        }
        else {
            lerp = Mathf.Abs(hiddenPosition - currentPos.y) / Mathf.Abs(hiddenPosition - shownPosition);
            currentPos.y = Mathf.Lerp(currentPos.y, hiddenPosition, 1 - lerp + Time.deltaTime);
            moduleCatalog.position = currentPos;
        }
    }

    public void OnPointerEnter(PointerEventData data) {
    }

    public void OnPointerExit(PointerEventData data) {
    }
}
