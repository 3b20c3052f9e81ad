/*
 * Holds a CapturePoint reference on a UI object and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICapturePoint : MonoBehaviour {
    public CapturePoint cp;
}
