/*
 * Emits a pulse of 75 on output 0 once every N global timesteps, where N is knob 0's rounded
 * value; onStartPlayback primes the counter so the first process call fires.
 */
using UnityEngine;

public class Clock : ModuleBase
{
    // CONTROLS[0] = period in global timesteps
    // OUTPUT[0] = 1 every controls[0] timesteps
    private const int triggerLevel = 75;
    private int timeStepCtr = 0;

    public override void onNextTimeStep()
    {
        // With N = 3 the counter runs 3, 1, 2, 3, ..., so the pulse fires on the first step and
        // then every third step; an N of 1 or below fires every step.
        if (timeStepCtr >= controls[0].getCurrValue())
        {
            timeStepCtr = 0;
            outputs[0].currValue.value = 0;
        }
        timeStepCtr++;
    }

    public override void process()
    {
        // Output according to the counter
        if (timeStepCtr >= controls[0].getCurrValue())
        {
            outputs[0].currValue.value = triggerLevel;
        }
        else
        {
            outputs[0].currValue.value = 0;
        }

        indicators[0].updateState(outputs[0].currValue.value);
    }

    public override void onStartPlayback()
    {
        timeStepCtr = controls[0].getCurrValue();
    }
}
