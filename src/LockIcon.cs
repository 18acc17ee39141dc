using UnityEngine;
using UnityEngine.UI;

public class LockIcon : MonoBehaviour
{
    Toggle toggle;
    public Image bg;
    // Start is called before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        toggle = transform.GetComponent<Toggle>();
    }

    // Update is called once per frame
    void Update()
    {
        if (toggle.isOn)
        {
            bg.enabled = false;
        }
        else
        {
            bg.enabled = true;
        }
    }
}
