using UnityEngine;

public class BriefWindow : MonoBehaviour
{
    public GameObject pg1, pg2; 
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    
    }

    public void hideWindow() {
        gameObject.SetActive(false);
    }

    public void prevPage() {
        pg1.SetActive(true);
        pg2.SetActive(false);
    }

    public void nextPage() {
        pg1.SetActive(false);
        pg2.SetActive(true);
    }
}
