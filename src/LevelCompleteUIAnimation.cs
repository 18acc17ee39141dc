/*
 * Enlarges the object to scaleFactor times its original scale on trigger, then eases it back each
 * frame until the scale matches the original exactly.
 */
using UnityEngine;

public class LevelCompleteUIAnimation : MonoBehaviour
{
    private Transform trans;
    private Vector3 origScale = Vector3.zero;
    public float scaleFactor = 2;
    private float timer = 0;

    private void Awake() {
        trans = GetComponent<Transform>();
        // Zero means no scale has been captured yet, so the first recorded scale is kept even when
        // trigger runs before Awake.
        if (origScale == Vector3.zero) {
            origScale = trans.localScale;
        }
    }

    private void Update()
    {
        if (origScale != trans.localScale) {
            trans.localScale = Vector3.Lerp(trans.localScale, origScale, timer);
            // The timer grows by half the frame time, so the lerp fraction reaches 1 after about
            // two seconds and the scale snaps to the original.
            timer += Time.deltaTime / 2;
        }
    }

    public void trigger() {
        trans = GetComponent<Transform>();
        if (origScale == Vector3.zero) {
            origScale = trans.localScale;
        }
        trans.localScale = origScale * scaleFactor;
        timer = 0;
    }
}
