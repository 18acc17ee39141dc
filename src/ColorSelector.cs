/*
 * Builds a panel of color buttons, one for each entry in the manager's cable color list, after the
 * random-color button that already sits in the panel. A click passes the color index to the
 * manager and enables the outline on that button only. Toggling slides the selector sideways by
 * the panel width.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorSelector : MonoBehaviour
{
    public bool state;
    public GridLayoutGroup panel;
    public Button colorButtonPrefab;
    public LevelManager manager;
    // Start is called before the first frame update
    void Start()
    {
        // The first Button under the panel serves as the random choice and passes -1 as its index.
        Button randButton = panel.transform.GetComponentInChildren<Button>();
        randButton.onClick.AddListener(delegate { setColor(-1, randButton); });

        for (int i = 0; i < manager.cableColors.Count; i++) {
            GameObject btn = Instantiate(colorButtonPrefab.gameObject);
            btn.transform.SetParent(panel.transform, false);
            Button btnC = btn.GetComponent<Button>();
            btnC.onClick.AddListener(onClick);
            ColorBlock cb = btnC.colors;
            // Multiplying each state color of the prefab by the cable color tints the button in
            // every state.
            cb.highlightedColor *= manager.cableColors[i];
            cb.normalColor *= manager.cableColors[i];
            cb.pressedColor *= manager.cableColors[i];
            cb.selectedColor *= manager.cableColors[i];
            btnC.colors = cb;
            // A per-iteration copy, so each delegate keeps its own index and not the loop's final
            // value.
            int index = i;
            btnC.onClick.AddListener(delegate { setColor(index, btnC); });
        }
    }

    public void onClick() {
        AudioManager.manager.playButtonPress(1);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnToggle() {
        state = !state;

        Vector3 newPos = transform.localPosition;
        // The slide distance is the panel width plus 12: a 200-wide panel moves 212 left when
        // opened and 212 right when closed, so two toggles return it to the start.
        float w = panel.transform.GetComponent<RectTransform>().sizeDelta.x + 12;

        if (state){
            newPos.x -= w;
        } else {
            newPos.x += w;
        }

        transform.localPosition = newPos;
    }

    public void setColor(int index, Button btn) {
        manager.onSetColor(index);
        // All outlines in the panel are turned off before the clicked one is enabled, which marks
        // a single selection.
        foreach (Outline btnO in panel.GetComponentsInChildren<Outline>()) {
            btnO.enabled = false;
        }
        btn.GetComponent<Outline>().enabled = true;
    }
}
