using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager manager;
    // Audio source that plays a generic incorrect signal sound
    public AudioSource signalPulse_Incorrect;
    // Audio source that plays one of several generic correct signal sounds, in order
    public AudioSource signalPulse_Correct;
    // Audio source that plays the same generic correct signal sound over and over
    public AudioSource signalPulse_Correct_Repeat;
    // Audio source that plays a second 3-element pulse
    public AudioSource signalPulse_Correct_Repeat2;
    // Audio source that plays a single timestep happening in the global timer
    public AudioSource signalPulse_Step;

    // Audio source that plays a jack connect sound
    public AudioSource jack_connect;
    // Audio source that plays a jack disconnect sound
    public AudioSource jack_disconnect;

    // Audio source that plays whenever a module is arranged
    public AudioSource module_arrange;

    // Audio source that plays when a module is spawned
    public AudioSource module_spawn;

    // Audio source that plays BGM
    public AudioSource BGM;

    // Audio source that plays when a module is deleted
    public AudioSource module_destroy;

    // Audio source that plays VICTORY!!!!

    public AudioSource victory_jingle;

    // Audio source that plays a ding for when a module runs its function
    public AudioSource performEvalSFX;

    // Lists of audio sources that play button presses, toggle switches being switched, knob detents
    [SerializeField]
    public List<AudioSource> buttonPresses = new List<AudioSource>(), switchToggles = new List<AudioSource>(), knobDetents = new List<AudioSource>();

    [SerializeField]
    public List<AudioClip> correctSignalPulses = new List<AudioClip>();
    private int stepIndex = 0;
    public float bgmVol;
    public bool fadedIn = false;
    bool musicEnabled = true;

    private void Awake()
    {
        manager = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        BGM.Stop();
        BGM.time = Random.Range(0.0f, BGM.clip.length/2);
        bgmVol = BGM.volume;
        BGM.volume = 0;
        BGM.Play();

        if (PlayerPrefs.HasKey("MusicEnabled") && PlayerPrefs.GetInt("MusicEnabled") <= 0)
        {
            musicEnabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (BGM.volume < bgmVol && !fadedIn && PlayerPrefs.GetInt("MusicEnabled", 1) == 1)
        {
            BGM.volume += (Time.deltaTime * (bgmVol) / 2);
            if (BGM.volume >= bgmVol)
            {
                fadedIn = true;
            }
        }
    }

    public void playIncorrectPulse()
    {
        if (signalPulse_Incorrect)
        {
            signalPulse_Incorrect.Play();
        }
    }

    public void playGenericCorrectPulse()
    {
        if (signalPulse_Correct_Repeat)
        {
            signalPulse_Correct_Repeat.Play();
        }
    }

    public void playGenericCorrectPulse2()
    {
        if (signalPulse_Correct_Repeat2)
        {
            signalPulse_Correct_Repeat2.Play();
        }
    }

    public void playCorrectPulse()
    {
        if (signalPulse_Correct)
        {
            signalPulse_Correct.PlayOneShot(correctSignalPulses[stepIndex++]);
            if (stepIndex >= correctSignalPulses.Count)
            {
                stepIndex = 0;
            }
        }
    }

    public void playModuleArrange()
    {
        if (module_arrange && !module_arrange.isPlaying)
        {
            module_arrange.Play();
        }
    }

    public void playModuleSpawn()
    {
        if (module_spawn && !module_spawn.isPlaying)
        {
            module_spawn.Play();
        }
    }

    public void playModuleDestroy()
    {
        if (module_destroy && !module_destroy.isPlaying)
        {
            module_destroy.Play();
        }
    }

    public void playJackConnect()
    {
        if (jack_connect)
        {
            jack_connect.Play();
        }
    }

    public void playJackDisconnect()
    {
        if (jack_disconnect)
        {
            jack_disconnect.Play();
        }
    }

    public void playPerformEvalSFX()
    {
        if (performEvalSFX)
        {
            performEvalSFX.Play();
        }
    }

    public void playTimeStep()
    {
        if (signalPulse_Step)
        {
            signalPulse_Step.Play();
        }
    }

    public void onStopPlayback()
    {
        stepIndex = 0;
    }

    public void onStartPlayback()
    {

    }

    public void onPausePlayback()
    {

    }

    public void onResumePlayback()
    {

    }

    public void playButtonPress(int index = -1)
    {
        if (index == -1 || index >= buttonPresses.Count)
        {
            index = Random.Range(0, buttonPresses.Count);
        }

        buttonPresses[index].Play();
    }

    public void playSwitchToggle(int index = -1)
    {
        if (index == -1 || index >= switchToggles.Count)
        {
            index = Random.Range(0, switchToggles.Count);
        }

        switchToggles[index].Play();
    }

    public void playKnobDetent(int index = -1)
    {
        if (index == -1 || index >= knobDetents.Count)
        {
            index = Random.Range(0, knobDetents.Count);
        }

        if (!knobDetents[index].isPlaying)
        {
            knobDetents[index].Play();
        }
    }

    public void playVictoryJingle()
    {
        BGM.Stop();
        victory_jingle.Play();
    }
}
