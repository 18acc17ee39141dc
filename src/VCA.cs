/*
 * Scales input i by input i + 1, read as a 0-100 percent gain, times gainMultiplier, and rounds
 * the result. A negative control counts as 0, and an output with no next input is left unchanged.
 * e.g. 60 with a control of 50 gives 30. Indicator 0 shows input 1.
 */
using UnityEngine;

public class VCA : ModuleBase
{
    public float gainMultiplier = 1f;
    
    public override void process()
    {
        for (int i = 0; i < outputs.Count; i++)
        {
            if(i+1 < inputs.Count)
            {
                outputs[i].currValue.value = Mathf.RoundToInt(inputs[i].currValue.value * gainMultiplier * (Mathf.Max(inputs[i+1].currValue.value, 0) / 100f));
            }
        }

        indicators[0].updateState(inputs[1].currValue.value);
    }
}
