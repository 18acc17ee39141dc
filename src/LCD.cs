/*
 * Shows an integer across a row of single-character text cells, right-aligned. updateState writes
 * the number's characters from the last cell backward and blanks the unused leading cells, and
 * disable and enable hide or show every cell.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LCD : Indicator
{
    public List<TextMeshProUGUI> digits = new List<TextMeshProUGUI>();
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void disable()
    {
        foreach (TextMeshProUGUI digit in digits)
        {
            digit.gameObject.SetActive(false);
        }
    }

    public override void enable()
    {
        foreach (TextMeshProUGUI digit in digits)
        {
            digit.gameObject.SetActive(true);
        }
    }

    public override void updateState(int val)
    {
        string valStr = val.ToString();
        int index = digits.Count - 1;

        // With 3 cells, -7 fills them as blank, "-", "7", and 12345 keeps only its last three
        // characters, "345".
        for (int i = valStr.Length - 1; i >= 0; i--)
        {
            digits[index].text = valStr[i].ToString();
            index -= 1;
            if (index < 0)
            {
                break;
            }
        }

        // Blanks the cells left of the number so that digits from a longer earlier value do not
        // linger.
        while (index >= 0)
        {
            digits[index].text = "";
            index -= 1;
        }
    }
}
