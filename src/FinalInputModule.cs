/*
 * Checks the player's circuit against target signal sequences, keeping one history list and one
 * latest-value slot per input jack. startModule sizes these lists, draws each target on its graph
 * and hides jacks that have no target. During playback, process watches the inputs and restarts
 * the level's stability counter through LevelManager whenever a value changes. onNextTimeStep then
 * records the latest values, plots them as each graph's second waveform and plays a correct or
 * incorrect pulse. onStartPlayback clears the history and sets every slot back to int.MaxValue.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

[System.Serializable]
public class SignalList
{
    /// <summary>
    /// Signal values, one per time step, wrapped in a class so that a list of these lists can be a
    /// serialized field.
    /// </summary>
    public List<int> list = new List<int>();
}

public class FinalInputModule : ModuleBase
{
    /// <summary>
    /// One target sequence per input, in the same order as inputs; how many there are decides how
    /// many jacks stay active.
    /// </summary>
    [SerializeField]
    public List<SignalList> expectedSignals = new List<SignalList>();
    
    [SerializeField]
    public List<WaveformGraph> waveformGraphs;

    [SerializeField]
    public List<GameObject> jackHeaders = new List<GameObject>();

    /// <summary>
    /// Values recorded for each input, one per step; the length of a list is also the step index
    /// used to look up the expected value.
    /// </summary>
    private List<SignalList> signalHistory = new List<SignalList>();

    /// <summary>
    /// Latest value seen on each input during the current step; int.MaxValue means nothing has been
    /// written since the last reset.
    /// </summary>
    private List<int> signalValueBuffer = new List<int>();

    /// <summary>
    /// Longest target sequence, raised in startModule from its starting value; e.g. targets of 4
    /// and 6 steps give 6.
    /// </summary>
    public int expectedSignalLength;

    public override void startModule()
    {
        for (int i = 0; i < inputs.Count; i++)
        {
            signalHistory.Add(new SignalList());
            signalValueBuffer.Add(0);
        }

        for (int i = 0; i < expectedSignals.Count; i++)
        {
            if (expectedSignals[i].list.Count > expectedSignalLength)
            {
                expectedSignalLength = expectedSignals[i].list.Count;
            }

            // There may be fewer graphs than targets; an extra target is still checked but not
            // drawn.
            if (i < waveformGraphs.Count)
            {
                waveformGraphs[i].drawWaveform(expectedSignals[i].list);
            }
        }

        // disable unused
        for (int i = expectedSignals.Count; i < inputs.Count; i++)
        {
            // jackHeaders must have an entry for every input index from expectedSignals.Count up
            // to inputs.Count.
            inputs[i].jack.gameObject.SetActive(false);
            jackHeaders[i].SetActive(false);
        }
    }

    public override void process()
    {
        for (int i = 0; i < inputs.Count; i++)
        {
            // check if signals being passed in are different from previous time step
            if (signalValueBuffer[i] != inputs[i].currValue.value)
            {
                // if so, update value and reset stability ctr
                signalValueBuffer[i] = inputs[i].currValue.value;
                // Any change means the inputs have not settled in this step, so the stability
                // counter starts over.
                LevelManager.manager.resetStabilityCtr();
            }
        }
    }

    public override void onStartPlayback()
    {
        base.onStartPlayback();

        clearHistory();

        for (int i = 0; i < signalValueBuffer.Count; i++)
        {
            // int.MaxValue marks a slot as not yet written; recordHistory stores such a slot as 0.
            signalValueBuffer[i] = int.MaxValue;
        }
    }

    public override void onStopPlayback()
    {
        base.onStopPlayback();

        printHistory();
    }

    public override void onNextTimeStep() 
    {
        base.onNextTimeStep();

        // Recording comes before printing, so the printed history includes this step.
        recordHistory();
        printHistory();
    }

    public void clearHistory()
    {
        foreach (SignalList signalList in signalHistory)
        {
            signalList.list.Clear();
        }

        foreach (WaveformGraph wg in waveformGraphs)
        {
            wg.clearSecondWaveform();
        }
    }

    void recordHistory()
    {
        bool isCorrect = true;

        for (int i = 0; i < expectedSignals.Count; i++)
        {
            // The comparison happens before the int.MaxValue sentinel is turned into 0, so an
            // input that was never updated is compared as int.MaxValue, not as 0.
            if (expectedSignals[i].list[signalHistory[i].list.Count] != signalValueBuffer[i])
            {
                isCorrect = false;
            }

            // decode possibly not connected inputs as 0
            if (signalValueBuffer[i] == int.MaxValue)
            {
                signalValueBuffer[i] = 0;
            }

            signalHistory[i].list.Add(signalValueBuffer[i]);

            if (i < waveformGraphs.Count)
            {
                waveformGraphs[i].addToSecondWaveform(signalValueBuffer[i]);
            }
        }

        // reset signal value buffer
        for (int i = 0; i < signalValueBuffer.Count; i++)
        {
            // Resetting every slot to the sentinel makes the next process call treat every current
            // value as new.
            signalValueBuffer[i] = int.MaxValue;
        }

        // One pulse per step: it is correct only if every targeted input matched its expected
        // value.
        if (isCorrect)
        {
            AudioManager.manager.playCorrectPulse();
        }
        else
        {
            AudioManager.manager.playIncorrectPulse();
        }
    }

    private void printHistory()
    {
        string outS = "";

        for (int i = 0; i < signalHistory.Count; i++)
        {
            outS += ("IN " + i + ": (");

            foreach (int sig in signalHistory[i].list)
            {
                outS += (sig + ", ");
            }

            outS += ") | ";
        }
    }

    /// <summary>
    /// Pads an input's history with one more recorded step when it is shorter than its target, then
    /// compares step by step over the shorter of the two lengths and fails at the first mismatch;
    /// e.g. a target of 4 with 3 recorded steps records a fourth step, which also plays a pulse.
    /// </summary>
    public bool verifySolution()
    {
        for (int i = 0; i < expectedSignals.Count; i++)
        {
            // if the signal history doesn't have the complete length of one row
            if (signalHistory[i].list.Count < expectedSignals[i].list.Count)
            {
                // add a row to it
                recordHistory();
            }

            if (i >= signalHistory.Count)
            {
                return false;
            }
            
            // Only the overlapping length is compared, so a history that is still short after one
            // padding step does not fail because of its length.
            for (int j = 0; j < expectedSignals[i].list.Count && j < signalHistory[i].list.Count; j++)
            {
                if (expectedSignals[i].list[j] != signalHistory[i].list[j])
                {
                    return false;
                }
            }
        }

        return true;
    }

    public override void onJackEnter(Jack jack)
    {
        base.onJackEnter(jack);

        for (int i = 0; i < inputs.Count; i++)
        {
            if (jack == inputs[i].jack)
            {
                // Graphs are indexed like inputs, so any input whose jack raises this event needs
                // a graph.
                waveformGraphs[i].toggleHeaderUnderline(true);
                return;
            }
        }
    }
   
    public override void onJackExit(Jack jack)
    {
        base.onJackExit(jack);

        for (int i = 0; i < inputs.Count; i++)
        {
            if (jack == inputs[i].jack)
            {
                waveformGraphs[i].toggleHeaderUnderline(false);
                return;
            }
        }
    }
}
