/*
 * Base behaviour for a rack module with input and output connections, knobs and indicators. On
 * each step updateState copies cable values into the inputs, runs process and writes the outputs
 * back onto the cables, clamping values to -100..100 and calling resetStabilityCtr on the level
 * manager whenever a value changes. Subclasses override process, startModule and the playback,
 * jack and control hooks. Lookups find a connection by name or by jack, searching inputs before
 * outputs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModuleBase : MonoBehaviour
{
    [SerializeField]
    public List<SignalConnection> inputs = new List<SignalConnection>();

    [SerializeField]
    public List<SignalConnection> outputs = new List<SignalConnection>();

    [SerializeField]
    public List<Knob> controls = new List<Knob>();

    [SerializeField]
    public List<Indicator> indicators = new List<Indicator>();

    public string moduleName = "Blank";

    [TextArea(5,20)]
    public string moduleDescription = "";

    void Start()
    {
        foreach(SignalConnection sigCon in inputs)
        {
            // Sets each connection's direction and copies the jack's name, which is what the name
            // lookups match against.
            sigCon.connectionType = ConnectionType.input;

            if (sigCon.jack != null)
                sigCon.name = sigCon.jack.name;
        }

        foreach (SignalConnection sigCon in outputs)
        {
            sigCon.connectionType = ConnectionType.output;

            if (sigCon.jack != null)
                sigCon.name = sigCon.jack.name;
        }

        // Runs after naming, so subclasses can already look up connections by name in startModule.
        startModule();
    }

    void Awake()
    {
        ModuleInterfacingHandler moduleInterfacingHandler = this.GetComponent<ModuleInterfacingHandler>();

        // Registers this module with the interfacing handler on the same object, if it has one.
        if (moduleInterfacingHandler)
            moduleInterfacingHandler.moduleBehaviour = this.GetComponent<ModuleBase>();
    }

    public virtual void startModule()
    {

    }

    void Update()
    {

    }

    public void updateInputState()
    {
        foreach (SignalConnection sigCon in inputs)
        {
            // Connections without a jack are skipped and keep their last value.
            if (sigCon.jack == null)
                continue;

            // An unpatched jack reads as zero.
            if (sigCon.jack.patchEnd == null)
            {
                sigCon.currValue.value = 0;
                continue;
            }

            // Any change in a patched input resets the stability counter.
            if (sigCon.currValue.value != sigCon.jack.patchEnd.cable.currValue.value)
                LevelManager.manager.resetStabilityCtr();

            // SignalValue is a struct, so this takes a copy; clamping the copy leaves the cable's
            // own value unchanged.
            sigCon.currValue = sigCon.jack.patchEnd.cable.currValue;
            sigCon.currValue.value = Mathf.Clamp(sigCon.currValue.value, -100, 100);
        }
    }

    public void updateOutputState()
    {
        foreach (SignalConnection sigCon in outputs)
        {
            if (sigCon.jack == null)
                continue;

            // Clamping before the comparison means the cable receives the clamped value, for
            // example 100 instead of 130.
            sigCon.currValue.value = Mathf.Clamp(sigCon.currValue.value, -100, 100);

            if (sigCon.jack.patchEnd != null)
            {
                if (sigCon.jack.patchEnd.cable.currValue.value != sigCon.currValue.value) {
                    LevelManager.manager.resetStabilityCtr();
                    sigCon.jack.patchEnd.cable.triggerSignalAnimation(sigCon.currValue.value);
                    AudioManager.manager.playTimeStep();
                } else if (LevelManager.manager.updateCount == 0) {
                    sigCon.jack.patchEnd.cable.triggerSignalAnimation(sigCon.currValue.value);

                    AudioManager.manager.playTimeStep();
                }

                // Stores a copy of the output on the cable, where the next module's
                // updateInputState reads it.
                sigCon.jack.patchEnd.cable.currValue = sigCon.currValue;
            }
        }
    }

    public void resetIOState() {
        foreach (SignalConnection sigCon in outputs) {
            sigCon.currValue.value = 0;
            // Only outputs zero their cables; inputs clear just their own copy.
            if (sigCon.jack && sigCon.jack.patchEnd) {
                sigCon.jack.patchEnd.cable.currValue.value = 0;
            }
        }

        foreach (SignalConnection sigCon in inputs) {
            sigCon.currValue.value = 0;
        }
    }

    public void updateState()
    {
        updateInputState();

        process();

        updateOutputState();
    }

    public virtual void process()
    {
        // Default pass-through by index. With 2 inputs and 3 outputs, only outputs 0 and 1 are
        // set; an input of 40 plus a first knob of 10 gives 50 before the output clamp.
        int loopCount = Mathf.Min(inputs.Count, outputs.Count);

        for (int i = 0; i < loopCount; i++)
        {
            outputs[i].currValue = inputs[i].currValue;
            if (controls.Count > 0)
                outputs[i].currValue.value += controls[0].getCurrValue();
        }
    }

    public virtual void onStartPlayback()
    {

    }

    public virtual void onResumePlayback()
    {

    }

    public virtual void onPausePlayback()
    {

    }

    public virtual void onStopPlayback()
    {

        // On stop, every indicator is reset to state 0.
        foreach (Indicator indicator in indicators)
            indicator.updateState(0);

    }

    public virtual void onNextTimeStep()
    {

    }

    public SignalConnection getConnectionByName(string name)
    {
        // Because inputs are searched first, a name shared by an input and an output resolves to
        // the input.
        SignalConnection sigAtIn = getInputByName(name);

        if (sigAtIn != null)
            return sigAtIn;

        SignalConnection sigAtOut = getOutputByName(name);

        // Null when neither list has the name.
        return sigAtOut;
    }

    public SignalConnection getInputByName(string name)
    {
        foreach (SignalConnection sig in inputs)
            if (sig.name == name)
                return sig;

        return null;
    }

    public SignalConnection getOutputByName(string name)
    {
        foreach (SignalConnection sig in outputs)
            if (sig.name == name)
                return sig;

        return null;
    }

    public SignalConnection getConnectionByJack(Jack jack)
    {
        foreach (SignalConnection sig in inputs)
            if (sig.jack == jack)
                return sig;

        foreach (SignalConnection sig in outputs)
            if (sig.jack == jack)
                return sig;

        return null;
    }

    public virtual void onJackEnter(Jack jack)
    {

    }

    public virtual void onJackExit(Jack jack)
    {

    }

    public virtual void onControlEnter(Knob knob)
    {

    }

    public virtual void onControlExit(Knob knob)
    {

    }
}
