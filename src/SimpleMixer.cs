/*
 * Adds up every input and clamps the sum to -100..100; e.g. inputs of 80 and 50 give 100.
 */
using UnityEngine;

public class SimpleMixer : ModuleBase
{
    public override void process()
    {
        int accum = 0;
        for (int i = 0; i < inputs.Count; i++)
        {
            accum += inputs[i].currValue.value;
        }

        outputs[0].currValue.value = Mathf.Clamp(accum, -100, 100);
    }
}
