/*
 * Pulses the alpha of this object's text and its children's text as the absolute cosine of elapsed
 * time, repeating every pi seconds.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UnstableIndicator : MonoBehaviour
{
    private float timer;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        var tempText = transform.GetComponent<TextMeshProUGUI>();
        var tempColor = tempText.color;
        tempColor.a = Mathf.Abs(Mathf.Cos(timer));
        tempText.color = tempColor;
        // This also returns the object's own text, which gets the same alpha again.
        foreach (var text in transform.GetComponentsInChildren<TextMeshProUGUI>())
        {
            tempColor = text.color;
            tempColor.a = Mathf.Abs(Mathf.Cos(timer));
            text.color = tempColor;
        }
    }

    void OnEnable()
    {
        // Cos(0) is 1, so each enable restarts at full opacity.
        timer = 0;
    }
}
