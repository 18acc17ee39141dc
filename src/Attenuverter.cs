using UnityEngine;

public class Attenuverter : ModuleBase
{
    // CONTROLS[0] = attenuverter value (attenuvert a sum of all signals?).
    // OUTPUT[0] = INPUT[0] * CONTROLS[0]
    public override void process()
    {
        outputs[0].currValue.value = Mathf.RoundToInt(Mathf.Clamp(inputs[0].currValue.value * controls[0].getCurrFloatValue(), -100f, 100f));
    }
}
