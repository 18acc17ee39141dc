/*
 * Outputs 100 when either input is above 0 and 0 otherwise, so negative inputs count as off. Three
 * indicators show both inputs and the output, and onNextTimeStep resets the I/O state.
 */
using UnityEngine;

public class OR : ModuleBase
{
    public override void process()
    {
        if (inputs[0].currValue.value > 0 || inputs[1].currValue.value > 0)
        {
            outputs[0].currValue.value = 100;
        }
        else
        {
            outputs[0].currValue.value = 0;
        }

        indicators[0].updateState(inputs[0].currValue.value);
        indicators[1].updateState(inputs[1].currValue.value);
        indicators[2].updateState(outputs[0].currValue.value);
    }

    public override void onNextTimeStep()
    {
        resetIOState();
    }
}
