/*
 * Samples input 0 on each process call while input 1, the trigger, is at least 50, and holds the
 * sample otherwise. prevSample is committed only at step boundaries, so within one step a trigger
 * that falls back below 50 restores the value from the last boundary. Indicator 0 shows the
 * trigger and indicator 1 shows the sample.
 */
using UnityEngine;

public class SampleAndHold : ModuleBase
{
    const int triggerThreshold = 50;

    int prevSample = 0;
    int sample = 0;

    public override void process()
    {
        outputs[0].currValue.value = sample;

        if(inputs[1].currValue.value >= triggerThreshold)
        {
            sample = inputs[0].currValue.value;
            outputs[0].currValue.value = sample;

            indicators[0].updateState(inputs[1].currValue.value);
        }
        else
        {
            sample = prevSample;
            outputs[0].currValue.value = sample;

            Debug.Log("indi: " + indicators.Count);
            indicators[0].updateState(inputs[1].currValue.value);
        }

        indicators[1].updateState(sample);
    }

    public override void onNextTimeStep()
    {
        // Commits the current sample at the step boundary.
        prevSample = sample;
    }

    public override void onStopPlayback()
    {
        base.onStopPlayback();

        // Stopping sets the held value and both indicators back to 0.
        prevSample = 0;
        sample = 0;
        indicators[1].updateState(0);

        indicators[0].updateState(0);
    }
}
