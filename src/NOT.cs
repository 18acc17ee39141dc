/*
 * Turns one input into a logic level: any value above 0 gives 0, and 0 or any negative value gives
 * 100. The indicator shows the output.
 */
using UnityEngine;

public class NOT : ModuleBase
{
    public override void process()
    {
        if (inputs[0].currValue.value > 0)
        {
            outputs[0].currValue.value = 0;
        }
        else
        {
            outputs[0].currValue.value = 100;
        }

        indicators[0].updateState(outputs[0].currValue.value);
    }

    public override void onNextTimeStep()
    {
        resetIOState();
    }
}
