/*
 * Feeds fixed signal sequences into the circuit, with each output jack playing back one configured
 * list indexed by LevelManager's time step counter. startModule finds the longest sequence, draws
 * each sequence on its graph and hides outputs that have no sequence. onStartPlayback and
 * onNextTimeStep both write the current step's values to the outputs.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinalOutputModule : ModuleBase
{
    [SerializeField]
    public List<SignalList> outputSignals = new List<SignalList>();

    [SerializeField]
    public List<GameObject> jackHeaders = new List<GameObject>();

    [HideInInspector]
    public int outputLength;

    [SerializeField]
    public List<WaveformGraph> waveformGraphs;

    public override void startModule()
    {
        foreach (SignalList signalList in outputSignals)
        {
            if (signalList.list.Count > outputLength)
            {
                outputLength = signalList.list.Count;
            }
        }

        for (int i = 0; i < waveformGraphs.Count; i++)
        {
            if (i < outputSignals.Count)
            {
                waveformGraphs[i].drawWaveform(outputSignals[i].list);
            }
        }

        for (int i = outputSignals.Count; i < outputs.Count; i++)
        {
            outputs[i].jack.gameObject.SetActive(false);
            jackHeaders[i].SetActive(false);
        }
    }

    public override void onStartPlayback()
    {
        base.onStartPlayback();

        updateOutputs();
    }

    // pass necessary values downstream according to time step
    public override void onNextTimeStep()
    {
        base.onNextTimeStep();

        updateOutputs();
    }

    void updateOutputs()
    {
        for (int i = 0; i < outputs.Count; i++)
        {
            var j = i;
            // Outputs with no sequence are not written and keep whatever value they already had.
            if (j < outputSignals.Count)
            {
                var tsCtr = LevelManager.manager.timestepCounter;
                if (tsCtr >= outputSignals[j].list.Count)
                {
                    // Past the end of a sequence its last value is held; e.g. a 4-step list at
                    // step 6 outputs element 3.
                    tsCtr = outputSignals[j].list.Count - 1;
                }

                outputs[i].currValue.value = outputSignals[j].list[tsCtr];
            }
        }
    }

    public override void onJackEnter(Jack jack)
    {
        base.onJackEnter(jack);

        for (int i = 0; i < outputs.Count; i++)
        {
            if (jack == outputs[i].jack)
            {
                // Graphs are indexed like outputs, so each output whose jack raises this event
                // needs a graph.
                waveformGraphs[i].toggleHeaderUnderline(true);
                return;
            }
        }
    }

    public override void onJackExit(Jack jack)
    {
        base.onJackExit(jack);

        for (int i = 0; i < outputs.Count; i++)
        {
            if (jack == outputs[i].jack)
            {
                waveformGraphs[i].toggleHeaderUnderline(false);
                return;
            }
        }
    }
}
