/*
 * Opens the colour selector through OnToggle, with button sound 1, when the pointer enters this
 * element. Each frame, it closes the selector again while it is open and the mouse is at least 5%
 * of the screen width from the left edge.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShowColorSelectorOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public ColorSelector colorSelector;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(colorSelector.state && Input.mousePosition.x / Screen.width >= 0.05) {
            AudioManager.manager.playButtonPress(1);
            colorSelector.OnToggle();
        }
    }

    public void OnPointerEnter(PointerEventData data) {
        if (!colorSelector.state) {
            AudioManager.manager.playButtonPress(1);
            colorSelector.OnToggle();
        }
    }

    public void OnPointerExit(PointerEventData data) {
    }
}
