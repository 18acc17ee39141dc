// ModuleRuleTests.cs: each module's rule through updateState and the playback hooks, on modules made from the Resources prefabs.
using System.Linq;
using UnityEngine;
using Xunit;

public class ModuleRuleTests : Game
{
    // A module from its prefab, with a cable in each input jack (inputs only reach a module through a cable).
    static T make<T>(out PatchCable[] cables) where T : ModuleBase
    {
        T module = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Modules/" + typeof(T).Name)).GetComponent<T>();
        cables = new PatchCable[module.inputs.Count];
        for (int i = 0; i < cables.Length; i++)
        {
            PatchCable cable = UnityEngine.Object.Instantiate(LevelManager.manager.patchCablePrefab).GetComponent<PatchCable>();
            module.inputs[i].jack.connect(cable.end1);
            cable.end1.cable = cable;
            cables[i] = cable;
        }
        return module;
    }

    // Puts the values on the input cables, updates the module once and gives its first output.
    static int run(ModuleBase module, PatchCable[] cables, params int[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            cables[i].currValue.value = values[i];
        }
        module.updateState();
        return module.outputs[0].currValue.value;
    }

    // The next timestep, as LevelManager runs it: onNextTimeStep, then the update.
    static int step(ModuleBase module, PatchCable[] cables, params int[] values)
    {
        module.onNextTimeStep();
        return run(module, cables, values);
    }

    static bool lit(ModuleBase module, int i)
    {
        return ((LED)module.indicators[i]).glow.activeSelf;
    }

    static string lcd(ModuleBase module, int i)
    {
        return string.Concat(((LCD)module.indicators[i]).digits.Select(d => d.text));
    }

    [Fact]
    public void PassThroughAndArithmeticModulesStayWithinHundred()
    {
        play("", 1);

        Mult mult = make<Mult>(out PatchCable[] m);
        run(mult, m, -37);
        Assert.Equal(new[] { -37, -37, -37 }, mult.outputs.Select(o => o.currValue.value));

        // Knob at 0.65 of -100..100 adds 30; the output stage keeps the sum within 100.
        Bias bias = make<Bias>(out PatchCable[] b);
        bias.controls[0].currPos = 0.65f;
        Assert.Equal(80, run(bias, b, 50));
        Assert.Equal(-10, run(bias, b, -40));
        Assert.Equal(100, run(bias, b, 90));

        // Knob at 0 is -1 (inverts); at 0.75 it is 0.5, and 35 * 0.5 = 17.5 rounds to 18.
        Attenuverter att = make<Attenuverter>(out PatchCable[] a);
        att.controls[0].currPos = 0;
        Assert.Equal(-60, run(att, a, 60));
        att.controls[0].currPos = 0.75f;
        Assert.Equal(18, run(att, a, 35));

        SimpleMixer mixer = make<SimpleMixer>(out PatchCable[] s);
        Assert.Equal(90, run(mixer, s, 70, 50, -30));
        Assert.Equal(100, run(mixer, s, 80, 60, 10));
        Assert.Equal(-100, run(mixer, s, -80, -60, 10));
    }

    [Fact]
    public void LogicGatesReadAboveZeroAsHigh()
    {
        play("", 1);

        NOT not = make<NOT>(out PatchCable[] n);
        Assert.Equal(100, run(not, n, 0));
        Assert.True(lit(not, 0));
        Assert.Equal(100, run(not, n, -20));
        Assert.Equal(0, run(not, n, 1));
        Assert.False(lit(not, 0));

        // LEDs 1 and 2 show the inputs, LED 3 the output.
        AND and = make<AND>(out PatchCable[] a);
        Assert.Equal(0, run(and, a, 30, 0));
        Assert.Equal(new[] { true, false, false }, new[] { lit(and, 0), lit(and, 1), lit(and, 2) });
        Assert.Equal(0, run(and, a, 0, 50));
        Assert.Equal(0, run(and, a, -10, 50));
        Assert.Equal(100, run(and, a, 1, 100));
        Assert.True(lit(and, 2));

        OR or = make<OR>(out PatchCable[] o);
        Assert.Equal(0, run(or, o, 0, 0));
        Assert.False(lit(or, 2));
        Assert.Equal(0, run(or, o, -50, -1));
        Assert.Equal(100, run(or, o, -5, 20));
        Assert.Equal(new[] { false, true, true }, new[] { lit(or, 0), lit(or, 1), lit(or, 2) });
    }

    [Fact]
    public void MinAndMaxPassTheWinnerAndLightItsLed()
    {
        play("", 1);

        Min min = make<Min>(out PatchCable[] a);
        Assert.Equal(-20, run(min, a, 30, -20));
        Assert.Equal(new[] { false, true }, new[] { lit(min, 0), lit(min, 1) });
        Assert.Equal(-40, run(min, a, -40, 10));
        Assert.Equal(new[] { true, false }, new[] { lit(min, 0), lit(min, 1) });

        Max max = make<Max>(out PatchCable[] b);
        Assert.Equal(30, run(max, b, 30, -20));
        Assert.Equal(new[] { true, false }, new[] { lit(max, 0), lit(max, 1) });
        Assert.Equal(10, run(max, b, -40, 10));
        Assert.Equal(new[] { false, true }, new[] { lit(max, 0), lit(max, 1) });
    }

    [Fact]
    public void VcaScalesByCvOverHundredAndTakesNegativeCvAsZero()
    {
        play("", 1);

        VCA vca = make<VCA>(out PatchCable[] c);
        Assert.Equal(40, run(vca, c, 80, 50));
        Assert.True(lit(vca, 0));
        Assert.Equal(-15, run(vca, c, -60, 25));
        Assert.Equal(0, run(vca, c, 80, -50));
        Assert.False(lit(vca, 0));
    }

    [Fact]
    public void ClockSendsSeventyFiveOncePerKnobPeriod()
    {
        play("", 1);

        // Knob 1..8 at 2/7 is a period of 3 timesteps, the first pulse at the start.
        Clock clock = make<Clock>(out PatchCable[] none);
        clock.controls[0].currPos = 2f / 7f;
        clock.onStartPlayback();
        int[] outs = new int[7];
        bool[] leds = new bool[7];
        for (int t = 0; t < 7; t++)
        {
            outs[t] = t == 0 ? run(clock, none) : step(clock, none);
            leds[t] = lit(clock, 0);
        }
        Assert.Equal(new[] { 75, 0, 0, 75, 0, 0, 75 }, outs);
        Assert.Equal(outs.Select(v => v > 0), leds);
    }

    [Fact]
    public void SampleAndHoldTakesItsInputAtTriggerFiftyAndHoldsIt()
    {
        play("", 1);

        // Inputs: signal, trigger. Indicators: trigger LED, then the LCD of the held sample.
        SampleAndHold sh = make<SampleAndHold>(out PatchCable[] c);
        sh.onStartPlayback();
        Assert.Equal(0, run(sh, c, 40, 0));
        Assert.False(lit(sh, 0));
        Assert.Equal(40, step(sh, c, 40, 50));
        Assert.True(lit(sh, 0));
        Assert.Equal("40", lcd(sh, 1));
        Assert.Equal(40, step(sh, c, -70, 49));
        // A later pass in one timestep, the trigger low again, gives back the sample held from the timestep before.
        Assert.Equal(10, step(sh, c, 10, 80));
        Assert.Equal(40, run(sh, c, 10, 0));
        Assert.Equal(-70, step(sh, c, -70, 100));
        Assert.Equal("-70", lcd(sh, 1));

        // Stopping forgets the sample.
        sh.onStopPlayback();
        sh.onStartPlayback();
        Assert.Equal(0, run(sh, c, 25, 0));
        Assert.Equal("0", lcd(sh, 1));
    }

    [Fact]
    public void SignalDelayDelaysByKnobStepsAndClearsOnStart()
    {
        play("", 1);

        // Knob 0..4 at its end delays by 4 timesteps, the whole buffer; the last LCD shows the value going out.
        SignalDelay delay = make<SignalDelay>(out PatchCable[] c);
        delay.controls[0].currPos = 1f;
        delay.onStartPlayback();
        int[] outs = new[] { 10, 20, 30, 40, 50, 60 }.Select((v, t) => t == 0 ? run(delay, c, v) : step(delay, c, v)).ToArray();
        Assert.Equal(new[] { 0, 0, 0, 0, 10, 20 }, outs);
        Assert.Equal("20", lcd(delay, 4));

        // A new playback starts from an empty buffer (20 to 60 were still in it).
        delay.onStopPlayback();
        delay.onStartPlayback();
        Assert.Equal(0, run(delay, c, 5));
        Assert.Equal(0, step(delay, c, 6));
    }
}
