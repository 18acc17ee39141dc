/*
 * Shows, hides or flips the active state of the assigned panel GameObject; toggleBrief bases the
 * flip on its current activeSelf.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class PanelToggle : MonoBehaviour
{
    public GameObject panel;
    
    void Start()
    {
    }

    void Update()
    {
    }

    public void showBrief() {
        panel.SetActive(true);
    }

    public void hideBrief() {
        panel.SetActive(false);
    }

    public void toggleBrief() {
        panel.SetActive(!panel.activeSelf);
    }
}
