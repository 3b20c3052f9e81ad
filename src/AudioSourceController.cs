/*
 * Wraps one pooled AudioSource. PlaySound3D sets it up and starts it. Update notices when playback
 * ends, disables the source and hands the controller back to SoundManager's queue, and ends the
 * speech state when the sound was speech.
 */
using UnityEngine;

public class AudioSourceController : MonoBehaviour {

	private	AudioSource	myAudioSource;

	private bool isSpeachSound = false;

	// Use this for initialization
	void Start () {
		myAudioSource = GetComponent<AudioSource>();
	}
	
	/// <summary>
	/// myAudioSource is assigned in Start, so this needs Start to have run first.
	/// </summary>
	public AudioSourceController PlaySound3D(AudioClip clip, Vector3 position, Transform soundParent, bool isSpeachSound, bool loop = false)
	{
		myAudioSource.enabled = true;
		myAudioSource.clip		= clip;
		myAudioSource.loop      = loop;
		transform.position		= position;
		// The parent only changes when one is given; otherwise the current parent is kept.
		if(soundParent != null)
			transform.parent	= soundParent;

		myAudioSource.Play();

		this.isSpeachSound = isSpeachSound;

		return this;
	}

	void Update()
	{
		// The source is disabled on return, so this check passes only once per playback.
		if(myAudioSource.isActiveAndEnabled && !myAudioSource.isPlaying)
		{
			myAudioSource.enabled = false;
			SoundManager.Instance.EnqueueAudioComponent(this);

			if(isSpeachSound)
				SoundManager.Instance.EndPlayingSpeechSound();
		}
	}

	/// <summary>
	/// Returns the controller to the queue right away, the same way Update does when a sound ends.
	/// </summary>
	public void Stop()
	{
		myAudioSource.Stop();

		myAudioSource.enabled = false;
		SoundManager.Instance.EnqueueAudioComponent(this);
		
		if(isSpeachSound)
			SoundManager.Instance.EndPlayingSpeechSound();
	}
}
