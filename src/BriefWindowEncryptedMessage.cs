/*
 * Fills the attached text label once at start with an "[ENCRYPTED MESSAGE]" header line followed
 * by 72 symbols drawn at random from a fixed character set.
 */
using UnityEngine;
using TMPro;

public class BriefWindowEncryptedMessage : MonoBehaviour
{
    private TextMeshProUGUI text;
    private string randCharBuf = "{}#@%$^&?><;'{}\\|+=-_()*!~.,/";

    private void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        text.text = "[ENCRYPTED MESSAGE]\n";
        for(int i = 0; i < 72; i++)
        {
            text.text += randCharBuf[Random.Range(0, randCharBuf.Length)];
        }
    }
}
