using UnityEngine;
using UnityEngine.EventSystems;

public class ShowBriefOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject brief;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The brief opens on pointer enter. It closes here once the pointer is at or left of 85%
        // of screen width, x 1632 on a 1920-wide screen.
        if(brief.activeSelf && Input.mousePosition.x/Screen.width <= 0.85) {
            AudioManager.manager.playButtonPress(1);
            brief.SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData data) {
        if (!brief.activeSelf) {
            AudioManager.manager.playButtonPress(1);
            brief.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData data) {
    }
}
