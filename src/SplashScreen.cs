/*
 * Fades the attached Image in over one second, holds it opaque until three seconds, fades it out
 * by four, then loads the scene at build index 3. Start zeroes the alpha because Update builds
 * each frame's color from the current one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    // Start is called before the first frame update
    private Image img;
    private float timer;
    void Start()
    {
        img = GetComponent<Image>();
        Color tempColor = Color.white;
        tempColor.a = 0;
        img.color = tempColor;
    }

    // Update is called once per frame
    void Update()
    {
        Color tempColor = img.color;
        if (timer <= 1)
        {
            tempColor.a = Mathf.Lerp(0,1,timer);
            img.color = tempColor;
        }
        else if (timer <= 3)
        {
            tempColor.a = 1;
            img.color = tempColor;
        }
        else if (timer > 3 && timer <= 4)
        {
            tempColor.a = Mathf.Lerp(1,0,timer-3);
            img.color = tempColor;
        }
        else if (timer > 4)
        {
            tempColor.a = 0;
            img.color = tempColor;
            SceneManager.LoadScene(3);
        }
        // Added after the alpha is set, so the first frame shows alpha 0.
        timer += Time.deltaTime;
        
    }
}
