/*
 * Plays soundClip from a pooled object: activation starts playback at the end of the frame, and
 * non-looping sounds stop and return to the pool once elapsed time passes the clip length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundPoolObj : PooledObject
{
    private AudioSource _soundSource;
    public AudioClip soundClip;
    private float _playTime;
    public System.Action<SoundPoolObj> OnStopSound = (a)=>{};
    /// <summary>
    /// Shared by all instances; holds objects whose playback coroutine has run.
    /// </summary>
    static private List<SoundPoolObj> _poolObjList = new List<SoundPoolObj>();
    public void Stop()
    {
        this._soundSource.Stop();
        // Listeners run after the source is stopped.
        OnStopSound( this );
    }

    public AudioSource soundSource
    {
        get
        {
            return this._soundSource;
        }
    }

    void Awake()
    {
        this._soundSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        if( !_soundSource.loop)
        {
            this._playTime += Time.deltaTime;
            // The check is strictly greater-than, so a 2-second clip is released on the first
            // frame after more than 2 seconds have built up.
            if( this._playTime > this.soundClip.length)
            {
                this._playTime = 0f;
                Stop();
                DeactivateToPool();
            }
        }
    }

    public override void OnActivateFromPool()
    {
        this._playTime = 0f;
        StartCoroutine(CoRtnSoundActive(0f));
    }

    public virtual void OnDeactivateToPool()
    {
        this._soundSource.clip = null;
        _poolObjList.Remove(this);
    }
    
	private IEnumerator CoRtnSoundActive(float time)
	{
        yield return new WaitForEndOfFrame();
		this._soundSource.clip = this.soundClip;
		this._soundSource.Play();
		_poolObjList.Add( this );
	}
}
