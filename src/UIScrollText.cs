/*
 * Hides a floating text object a fixed time after it is enabled, which lets the same object be
 * reused.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScrollText : MonoBehaviour
{

    public enum TextEffect
    {
        None,
        Rise,
        RiseScaleShrink,
        RiseFade,
        Fade
    }

    public Animator textAnimator;
    public Text uText;
    public float lifetime = 2.5f;

    void OnEnable()
    {
        // The timer restarts each time the object is enabled, and OnDisable cancels it so a stale
        // timer cannot hide a later use.
        Invoke("TextReset", lifetime);
    }

    void OnDisable()
    {
        base.CancelInvoke();
    }


    private void TextReset()
    {
        gameObject.SetActive(false);
    }

}
