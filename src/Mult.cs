/*
 * Copies input 0 to every output, and also runs once when playback starts so the outputs carry the
 * input's value from the first step.
 */
using UnityEngine;

public class Mult : ModuleBase
{
    public override void process()
    {
        for (int i = 0; i < outputs.Count; i++)
        {
            outputs[i].currValue.value = inputs[0].currValue.value;
        }
    }

    public override void onStartPlayback()
    {
        base.onStartPlayback();

        process();
    }
}
