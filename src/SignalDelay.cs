/*
 * Delays input 0 by the number of time steps set on knob 0. process writes the input into
 * buffer[0] and sends buffer[delay] to the output. Each onNextTimeStep shifts the entries up one
 * slot, up to the delay, and clears slot 0. e.g. with a delay of 2, a value comes out two steps
 * after it went in. While playback is stopped, Update shows the chosen delay on the indicators.
 */
using System.Collections.Generic;
using UnityEngine;

public class SignalDelay : ModuleBase
{
    List<int> buffer = new List<int>();

    public override void onStartPlayback()
    {
        for (int i = 0; i < buffer.Count; i++)
        {
            buffer[i] = 0;
        }

        updateLCDs();
    }

    public override void onStopPlayback()
    {
        base.onStopPlayback();
    }

    void Awake()
    {
        // Gives the buffer maxVal + 1 slots, so the longest delay's index exists.
        for (int i = 0; i < controls[0].maxVal + 1; i++)
        {
            buffer.Add(0);
        }
    }

    public override void onNextTimeStep()
    {
        updateLCDs();

        // Shifts from the top down so each slot is read before it is overwritten; slots above the
        // current delay are not touched.
        for (int i = controls[0].getCurrValue(); i > 0; i--)
        {
            buffer[i] = buffer[i - 1];
        }

        buffer[0] = 0;
    }

    public void updateLCDs()
    {
        int j = 4;
        // Indicators 4 down to 4 - delay show the buffer from the delay's slot down to slot 0;
        // e.g. a delay of 2 fills indicators 4, 3 and 2 with slots 2, 1 and 0.
        for (int i = controls[0].getCurrValue(); i >= 0; i--)
        {
            indicators[j].updateState(buffer[i]);
            j--;
        }
    }

    public void clearLCDs()
    {
        for (int i = 0; i < 4; i++)
        {
            indicators[i].updateState(0);
        }
    }

    void Update()
    {
        if (LevelManager.manager.playbackState == PlaybackState.stopped)
        {
            int c = controls[0].getCurrValue();

            for (int i = 0; i < indicators.Count; i++)
            {
                indicators[i].updateState(0);
                indicators[i].enable();
            }

            // For each setting above the current delay c, indicators 3 - i and 8 - i are disabled,
            // then indicator 9 - c is lit; e.g. maxVal 3 and c 1 disable 2, 1, 7 and 6 and light
            // 8.
            for (int i = c; i < controls[0].maxVal; i++)
            {
                indicators[3 - i].disable();
                indicators[8 - i].disable();
            }

            indicators[9 - c].updateState(100);
        }
    }

    public override void process()
    {
        string bufferP = "(";
        for (int i = 0; i < buffer.Count - 1; i++)
        {
            bufferP += (buffer[i].ToString() + ",");
        }
        bufferP += ")";

        updateLCDs();

        // The output is read before buffer[0] is overwritten, so a delay of 0 outputs the value
        // stored at the last call.
        outputs[0].currValue.value = buffer[controls[0].getCurrValue()];
        buffer[0] = inputs[0].currValue.value;
    }
}
