/*
 * Sends the smaller of two inputs to the output; the chosen input's indicator is set to 100 and
 * the other to -1.
 */
using UnityEngine;

public class Min : ModuleBase
{
    public override void process()
    {
        if (inputs[0].currValue.value < inputs[1].currValue.value)
        {
            outputs[0].currValue.value = inputs[0].currValue.value;
            indicators[0].updateState(100);
            indicators[1].updateState(-1);
        }
        else
        {
            // Ties land here, so equal inputs select the second input.
            outputs[0].currValue.value = inputs[1].currValue.value;
            indicators[0].updateState(-1);
            indicators[1].updateState(100);
        }
    }

    public override void onNextTimeStep()
    {
        resetIOState();
    }
}
