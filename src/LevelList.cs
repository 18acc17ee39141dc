/*
 * Builds the level-select list by reading the level sequence from the LevelManager on
 * levelManagerPrefab. It creates one LevelSelectButton per level TextAsset under this transform
 * and gives each button the shared detail-panel texts, check marks and main menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelList : MonoBehaviour
{
    [SerializeField]public List<TextAsset> levelSequence = new List<TextAsset>();
    public GameObject levelSelectButtonPrefab;
    public GameObject levelManagerPrefab;
    public TMPro.TextMeshProUGUI storyText;
    public TMPro.TextMeshProUGUI briefText;
    public TMPro.TextMeshProUGUI levelName;
    public TMPro.TextMeshProUGUI moduleCount;
    public TMPro.TextMeshProUGUI ruCount;
    public TMPro.TextMeshProUGUI cableCount;
    public GameObject moduleCountCheck;
    public GameObject ruCountCheck;
    public GameObject cableCountCheck;
    public MainMenu mainMenu;
    // Start is called before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        levelSequence = levelManagerPrefab.GetComponent<LevelManager>().levelSequence;
        foreach (var item in levelSequence)
        {
            var obj = Instantiate(levelSelectButtonPrefab);
            var lsb = obj.GetComponent<LevelSelectButton>();
            lsb.signalFile = item;
            // Parenting in sequence order fixes each button's sibling index, which the button uses
            // to decide whether it is unlocked.
            obj.transform.SetParent(transform, false);
            lsb.storyText = storyText;
            lsb.briefText = briefText;
            lsb.levelName = levelName;
            lsb.mainMenu = mainMenu;
            lsb.cableCountTxt = cableCount;
            lsb.ruCountTxt = ruCount;
            lsb.modCountTxt = moduleCount;
            lsb.moduleCountCheck = moduleCountCheck;
            lsb.ruCountCheck = ruCountCheck;
            lsb.cableCountCheck = cableCountCheck;
            // Calling init at once lets the first button fill the detail panel straight away. The
            // button's own Start calls init again later.
            lsb.init();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
