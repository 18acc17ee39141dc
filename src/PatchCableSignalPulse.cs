/*
 * Animates a pulse that runs along a patch cable toward its input end, then fades it together with
 * a text label and its background. The image's alpha doubles as travel progress: trigger zeroes it
 * and picks start and target, and Update lerps the position by it while raising it by deltaTime
 * over tickTime, so one trip lasts one tick. Once alpha reaches 1 the target clears and fading
 * takes over.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PatchCableSignalPulse : MonoBehaviour
{
    PatchCable patchCable;
    public Image textBG;
    Image img;
    public TextMeshProUGUI textObj;
    GameObject target;
    GameObject start;
    private void Start(){
        patchCable = transform.parent.GetComponent<PatchCable>();
        img = GetComponent<Image>();
        Color alpha = img.color;
        alpha.a = 0;
        img.color = alpha;
        alpha = GetComponentInChildren<TextMeshProUGUI>().color;
        alpha.a = 0;
        GetComponentInChildren<TextMeshProUGUI>().color = alpha;
    }

    void Update()
    {
        if(target != null){
            Color alpha = img.color;
            // Vector3.Lerp clamps, so an alpha that steps just past 1 still places the pulse on
            // the target.
            transform.position = Vector3.Lerp(start.transform.position,target.transform.position,alpha.a);
            if(alpha.a < 1f){
                alpha.a += Time.deltaTime/LevelManager.manager.tickTime;
            }else{
                target = start = null;
            }
            img.color = alpha;
        }else{
            Color alpha = img.color;
            if(alpha.a > 0){
                alpha.a -= Time.deltaTime;
            }
            img.color = alpha;
            alpha = textObj.color;
            alpha.a -= Time.deltaTime;
            if(img.color.a > 0){
                alpha.a -= Time.deltaTime;
            }
            textObj.color = alpha;
            alpha = textBG.color;
            alpha.a -= Time.deltaTime;
            if(img.color.a < 0){
                alpha.a -= Time.deltaTime;
            }
            textBG.color = alpha;
        }
    }
    public void trigger(){
        // A pulse starts only when both ends are plugged in and both jacks have a connection.
        if(patchCable.end1.patchPoint == null){
            return;
        }
        if (patchCable.end1.patchPoint.connection == null){
            return;
        }
        if(patchCable.end2.patchPoint == null){
            return;
        }
        if (patchCable.end2.patchPoint.connection == null){
            return;
        }
        // Any connection type other than input on end1 makes end2 the target.
        if(patchCable.end1.patchPoint.connection.connectionType == ConnectionType.input){
            target = patchCable.end1.gameObject;
            start = patchCable.end2.gameObject;
        }else{
            target = patchCable.end2.gameObject;
            start = patchCable.end1.gameObject;
        }
        Color alpha = img.color;
        alpha.a = 0;
        img.color = alpha;
        alpha = textObj.color;
        alpha.a = 1;
        textObj.color = alpha;
        alpha = textBG.color;
        alpha.a = 1;
        textBG.color = alpha;
    }
}
