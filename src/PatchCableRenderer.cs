using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode()]
public class PatchCableRenderer : MonoBehaviour
{

    // Plug in each end of the cable here
    public GameObject start;
    public GameObject end;
    public int width;

    private void Start(){

    }
    // The size of the line UI object will change based on distance
    // between plugs on the PatchCable.  This will also rotate it so
    // that it is pointed at the other end.
    public void Update()
    {
        if(start == null || end == null){
            return;
        }
        if(start.transform.position == end.transform.position)
        {
            GetComponent<RectTransform>().localScale = Vector3.zero;
        }
        DrawLine(start.transform.position,end.transform.position, width);
    }

    public void DrawLine(Vector2 start, Vector2 end, int width)
    {
        RectTransform rect = GetComponent<RectTransform>();
        Image img = GetComponent<Image>();
        rect.sizeDelta = new Vector2(width, (start-end).magnitude/img.canvas.scaleFactor);
        rect.transform.position = new Vector3(start.x,start.y,0);
        rect.localRotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg*Mathf.Atan2(end.y-start.y, end.x-start.x)-90);
        rect.localScale = Vector3.one;
    }
}
