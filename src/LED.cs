/*
 * Lights a glow object while the value lies within minThreshold..maxThreshold inclusive and hides
 * it otherwise; with lerpBrightness set, the glow's image alpha also scales with where the value
 * sits in that range.
 */
using UnityEngine;
using UnityEngine.UI;

public class LED : Indicator
{
    public int minThreshold = 0, maxThreshold = 100;
    public bool lerpBrightness = false;
    public GameObject glow;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void updateState(int val)
    {
        base.updateState(val);
        if (val >= minThreshold && val <= maxThreshold)
        { 
            glow.SetActive(true);
        }
        else
        {
            glow.SetActive(false);
        }

        if (lerpBrightness && glow.activeSelf)
        {
            var col = glow.GetComponent<Image>().color;
            // With thresholds 0..100, a value of 25 gives alpha 0.25 and 100 gives full
            // brightness.
            col.a = Mathf.Lerp(0, 1, ((float)(val - minThreshold)) / (maxThreshold - minThreshold));
            glow.GetComponent<Image>().color = col;
        }
    }
}
