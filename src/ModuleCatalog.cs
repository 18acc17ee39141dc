using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ModuleCatalog : MonoBehaviour, IScrollHandler
{
    public Scrollbar scrollbar;
    public HorizontalLayoutGroup catalog;

    private float catalogAreaHeight;
    private float catalogItemsHeight;

    public float scrollMultiplier = 1.5f;

    void Start()
    {
        catalogAreaHeight = catalog.GetComponent<RectTransform>().rect.width;
    }

    void Update()
    {
        if(catalogItemsHeight == 0)
        {
            catalogItemsHeight = catalog.minWidth;
        
            if(catalogItemsHeight <= catalogAreaHeight)
            {
                scrollbar.size = 1;
            }
            else
            {
                scrollbar.size = 1 / (catalogItemsHeight / catalogAreaHeight);
            }
        }
    }

    public void onScroll(float val)
    {
        var newPos = catalog.transform.localPosition;

        newPos.x = -val * (catalog.padding.horizontal + (catalogItemsHeight - catalogAreaHeight));

        catalog.transform.localPosition = newPos;
    }

    public void OnScroll(PointerEventData data)
    {
        scrollbar.value -= scrollMultiplier * data.scrollDelta.y / 30;
        scrollbar.value = Mathf.Clamp(scrollbar.value, 0, 1);
    }
}
