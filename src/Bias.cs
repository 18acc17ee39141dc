using UnityEngine;

public class Bias : ModuleBase
{
    // CONTROLS[0] = bias value to add on (attenuverter then bias? or sum then bias?).
    // OUTPUT[0] = INPUT[0] + CONTROLS[0]

    public override void process()
    {
        outputs[0].currValue.value = inputs[0].currValue.value + controls[0].getCurrValue();
    }
}
