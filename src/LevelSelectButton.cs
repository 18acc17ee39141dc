/*
 * Represents one level entry in the select list. init parses the level's text file into pars and
 * story texts and loads saved bests from PlayerPrefs. It also enables the button by unlock
 * progress, and the first button selects itself. onClick and onSelect write the level's name,
 * texts and bests into the shared detail panel and set it as the main menu's selected level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelSelectButton : MonoBehaviour
{
    public TextMeshProUGUI buttonText;
    public TextAsset signalFile;
    public TextMeshProUGUI storyText;
    public TextMeshProUGUI briefText;
    public TextMeshProUGUI levelName;
    public TextMeshProUGUI cableCountTxt;
    public TextMeshProUGUI ruCountTxt;
    public TextMeshProUGUI modCountTxt;
    public GameObject moduleCountCheck;
    public GameObject ruCountCheck;
    public GameObject cableCountCheck;
    public MainMenu mainMenu;
    private string introStoryText;
    private string outroStoryText;
    private string description;

    private int moduleCountRecord;
    private int ruCountRecord;
    private int cableCountRecord;

    private int modCountPar;
    private int ruCountPar;
    private int cableCountPar;
    // Start is called before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        init();
    }

    public void init()
    {
        if (signalFile)
        {
            buttonText.text = signalFile.name;
        }

        introStoryText = "";
        outroStoryText = "";
        description = "";
        parseSignalFile();
        // Bests are keyed by level name, with "default" used when no file is set. A missing key
        // gives -1, which onSelect shows as "NONE".
        if (PlayerPrefs.HasKey("BestModCount_" + (signalFile?signalFile.name:"default")))
        {
            moduleCountRecord = PlayerPrefs.GetInt("BestModCount_" + (signalFile?signalFile.name:"default"));
        }
        else
        {
            moduleCountRecord = -1;
        }
        if (PlayerPrefs.HasKey("BestCableCount_" + (signalFile?signalFile.name:"default")))
        {
            cableCountRecord = PlayerPrefs.GetInt("BestCableCount_" + (signalFile?signalFile.name:"default"));
        }
        else
        {
            cableCountRecord = -1;
        }
        if (PlayerPrefs.HasKey("BestRUCount_" + (signalFile?signalFile.name:"default")))
        {
            ruCountRecord = PlayerPrefs.GetInt("BestRUCount_" + (signalFile?signalFile.name:"default"));
        }
        else
        {
            ruCountRecord = -1;
        }

        // The first button is never locked. A later button is interactable only when the saved
        // "UnlockedLevel" is at least its sibling index. For example, a value of 2 enables indices
        // 1 and 2 and locks index 3.
        if (transform.GetSiblingIndex() > 0)
        {
            
            if (!PlayerPrefs.HasKey("UnlockedLevel") || PlayerPrefs.GetInt("UnlockedLevel") < transform.GetSiblingIndex())
            {
                GetComponent<Button>().interactable = false;
            }
            else
            {
                GetComponent<Button>().interactable = true;
            }
        }
        else
        {
            // Selecting the first button here fills the detail panel before the player clicks
            // anything.
            onSelect();
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Reads the level file in this layout: module par, a newline, RU par, a newline, cable par
    /// ending in '|', the description ending in '|', the intro ending in '|', then the outro ending
    /// in '|'. Line breaks right after the description and intro delimiters are skipped. For
    /// example, "12\n30\n8|Brief|\nIntro|\nOutro|" gives pars 12, 30 and 8. A missing delimiter
    /// makes the index run past the end and throw.
    /// </summary>
    private void parseSignalFile()
    {
        string txt = signalFile.ToString();
        string currInterpretedVal = "";
        //Get Module Count
        while (txt[0] != '\n')
        {
            currInterpretedVal += txt[0];
            txt = txt.Remove(0, 1);
        }

        txt = txt.Remove(0, 1);
        modCountPar = int.Parse(currInterpretedVal);
        
        //Get RU Count
        currInterpretedVal = "";
        while (txt[0] != '\n')
        {
            currInterpretedVal += txt[0];
            txt = txt.Remove(0, 1);
        }

        txt = txt.Remove(0, 1);
        ruCountPar = int.Parse(currInterpretedVal);
        
        //Get Cable Count
        currInterpretedVal = "";
        while (txt[0] != '|')
        {
            currInterpretedVal += txt[0];
            txt = txt.Remove(0, 1);
        }

        txt = txt.Remove(0, 1);
        cableCountPar = int.Parse(currInterpretedVal);
        //Get Description
        currInterpretedVal = "";
        while (txt[0] != '|')
        {
            description += txt[0];
            txt = txt.Remove(0, 1);
        }

        txt = txt.Remove(0, 1);
        // The intro and outro should not start with the blank line that follows a delimiter in the
        // file.
        while (txt[0] == '\n' || txt[0] == '\r')
        {
            txt = txt.Remove(0, 1);
        }

        //Get Intro Story Text
        while (txt[0] != '|')
        {
            introStoryText += txt[0];
            txt = txt.Remove(0, 1);
        }
        
        txt = txt.Remove(0, 1);
        while (txt[0] == '\n' || txt[0] == '\r')
        {
            txt = txt.Remove(0, 1);
        }

        //Get Outro Story Text
        while (txt[0] != '|')
        {
            outroStoryText += txt[0];
            txt = txt.Remove(0, 1);
        }

        txt = txt.Remove(0, 1);
    }

    public void onClick()
    {
        AudioManager.manager.playButtonPress(0);
        onSelect();
    }

    /// <summary>
    /// A best earns its check mark only when it is at or below that level's par. A level with no
    /// best shows "NONE" and no mark.
    /// </summary>
    public void onSelect()
    {
        levelName.text = signalFile.name;
        storyText.text = introStoryText;
        briefText.text = description;
        mainMenu.selectedSignalFile = signalFile;

        if (cableCountRecord == -1)
        {
            cableCountCheck.SetActive(false);
            cableCountTxt.text = "NONE";
        }
        else
        {
            cableCountTxt.text = cableCountRecord.ToString();
            if (cableCountRecord <= cableCountPar)
                cableCountCheck.SetActive(true);
            else
                cableCountCheck.SetActive(false);
        }
        
        if (ruCountRecord == -1)
        {
            ruCountCheck.SetActive(false);
            ruCountTxt.text = "NONE";
        }
        else
        {
            ruCountTxt.text = ruCountRecord.ToString();
            if (ruCountRecord <= ruCountPar)
                ruCountCheck.SetActive(true);
            else
                ruCountCheck.SetActive(false);
        }
        
        if (moduleCountRecord == -1)
        {
            moduleCountCheck.SetActive(false);
            modCountTxt.text = "NONE";
        }
        else
        {
            modCountTxt.text = moduleCountRecord.ToString();
            if (moduleCountRecord <= modCountPar)
                moduleCountCheck.SetActive(true);
            else
                moduleCountCheck.SetActive(false);
        }
    }
}
