/*
 * Scrolls a RawImage texture by moving its uvRect multiplier units per second; the default (1, 0)
 * shifts one texture width per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuBG : MonoBehaviour
{
    private RawImage img;

    public Vector2 multiplier = new Vector2(1, 0);

    void Start()
    {
        img = this.GetComponent<RawImage>();
    }

    void Update()
    {
        Rect r = img.uvRect;
        r.x += Time.deltaTime * multiplier.x;
        r.y += Time.deltaTime * multiplier.y;
        img.uvRect = r;
    }
}
