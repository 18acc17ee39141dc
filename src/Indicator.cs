using UnityEngine;

public class Indicator : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public virtual void updateState(int val)
    {

    }

    public virtual void disable()
    {

    }

    public virtual void enable()
    {

    }
}
