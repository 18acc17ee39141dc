using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PatchCable : MonoBehaviour
{
    public Image cable;
    public PatchCableEnd end1;
    public PatchCableEnd end2;
    public PatchCableSignalPulse signalPulse;
    public SignalValue currValue;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    //change colour of all three image components
    public void setColour(Color col)
    {
        this.cable.color = col;
        this.end1.GetComponent<Image>().color = col;
        this.end2.GetComponent<Image>().color = col;
        this.signalPulse.GetComponent<Image>().color = col;

        col.a -= 0.25f;
    }

    public void triggerSignalAnimation(int val = -101)
    {
        signalPulse.trigger();

        if (val < -100)
        {
            signalPulse.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "";
        }
        else
        {
            signalPulse.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = val.ToString();
        }
    }
}
