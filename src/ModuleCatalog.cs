/*
 * Scrolls a horizontal strip of catalog entries with a scrollbar. The handle size is set once,
 * from the ratio of the visible width to the content width. onScroll turns the scrollbar's 0..1
 * value into a horizontal offset, and mouse wheel input moves the scrollbar value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ModuleCatalog : MonoBehaviour, IScrollHandler
{
    public Scrollbar scrollbar;
    public HorizontalLayoutGroup catalog;

    private float catalogAreaWidth;
    private float catalogItemsWidth;

    public float scrollMultiplier = 1.5f;

    void Start()
    {
        catalogAreaWidth = catalog.GetComponent<RectTransform>().rect.width;
    }

    void Update()
    {
        // catalogItemsWidth stays 0 until the layout reports a nonzero minWidth, so this check
        // repeats every frame until then.
        if(catalogItemsWidth == 0)
        {
            catalogItemsWidth = catalog.minWidth;
        
            if(catalogItemsWidth <= catalogAreaWidth)
            {
                scrollbar.size = 1;
            }
            else
            {
                // e.g. content 1200 wide in a 400 wide area gives a handle one third of the bar.
                scrollbar.size = 1 / (catalogItemsWidth / catalogAreaWidth);
            }
        }
    }

    public void onScroll(float val)
    {
        var newPos = catalog.transform.localPosition;

        // A value of 0 leaves the strip in place, and 1 shifts it left by the overflow plus the
        // horizontal padding.
        newPos.x = -val * (catalog.padding.horizontal + (catalogItemsWidth - catalogAreaWidth));

        catalog.transform.localPosition = newPos;
    }

    public void OnScroll(PointerEventData data)
    {
        scrollbar.value -= scrollMultiplier * data.scrollDelta.y / 30;
        // The wheel can push the value past the ends, so it is clamped back into 0..1.
        scrollbar.value = Mathf.Clamp(scrollbar.value, 0, 1);
    }
}
