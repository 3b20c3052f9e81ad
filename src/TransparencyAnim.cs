/*
 * Stores transparency bounds and a duration; Start caches the renderer's material and a loop
 * length, then Update adds each frame's elapsed time to a running timer.
 */
using UnityEngine;

public class TransparencyAnim : MonoBehaviour {

    [Range(.0f, 1f)]
    [SerializeField]
    private float _minTransparency;

    [Range(0.0f, 1f)]
    [SerializeField]
    private float _maxTransparency = 1f;

    [SerializeField]
    private float _animTime;
    private float _currentAnimTime;
    private float _loopAnimTime;

    private Material _material;

    // Use this for initialization
    void Start () {
        // A loop spans two animation times, e.g. an _animTime of 0.5 s gives 1 s.
        this._loopAnimTime = 2 * this._animTime;
        this._material = this.GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update () {
        this._currentAnimTime += Time.deltaTime;
    }
}
