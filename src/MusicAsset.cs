/*
 * Each MusicAsset sets up a looping 2D AudioSource, adds itself to a static list, and moves under
 * the scene's AudioListener. The static Play overloads stop the current track and start another,
 * chosen by list index, by clip, or by clip name, but only while AudioSettings.Music is on.
 * _currentActiveMusic holds the list index of the playing asset, or -1 if none. OnDestroy keeps
 * that index and the stored indices in step with the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicAsset : MonoBehaviour {
	[SerializeField]
	private AudioClip _musicClip;
	[SerializeField]
	private bool _startOnAwake = false;

	private AudioSource		_musicSource;
	private int				_musicIdx;
	[SerializeField]
	private float			awakeVolume = 1;
	/// <summary>
	/// Shared by all assets and looked up only when it is null.
	/// </summary>
	private static Transform _audioListenerTransform = null;
	private static List<MusicAsset> _musicAssetList = new List<MusicAsset>();
	private static int		_currentActiveMusic = -1;

	private bool _isInit = false; 
	// Use this for initialization
	void Awake () {
		// _isInit is never set, so Awake runs again when called by hand; the asset is registered once.
		if(!_isInit) {
			_musicSource = GetComponent<AudioSource>();

			if(_musicSource == null) {
				_musicSource = gameObject.AddComponent<AudioSource>();

				// The volume is only set on a source added here; an existing AudioSource keeps its
				// own volume.
				_musicSource.volume = awakeVolume;
			}
			
			_musicSource.clip = _musicClip;
			// A spatialBlend of 0 makes the music fully 2D, so position does not change its
			// loudness.
			_musicSource.spatialBlend = 0;
			_musicSource.loop = true;

			// Index is the list position at registration; OnDestroy renumbers the later entries
			// when it removes one.
			_musicIdx = _musicAssetList.IndexOf(this);

			if(_musicIdx < 0) {
				_musicIdx = _musicAssetList.Count;
				_musicAssetList.Add(this);
			}

			if(_audioListenerTransform == null) {
				FindAudioListenerTransform();
			}

			// Parenting under the listener makes the asset move with it.
			transform.parent = _audioListenerTransform;
		}

		
		if(_startOnAwake)
			Play(_musicIdx);
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}

	void OnDestroy()
	{
		// When the active asset is destroyed, its music stops and nothing is active afterwards.
		if(_musicIdx == _currentActiveMusic)
		{
			_musicSource.Stop();
			_currentActiveMusic = -1;
		}
		else if(_musicIdx < _currentActiveMusic)
			_currentActiveMusic--;

		_musicAssetList.Remove(this);

		// Entries from the removed slot onward are renumbered to match their new list positions.
		for(int i = _musicIdx; i < _musicAssetList.Count; i++)
			_musicAssetList[i]._musicIdx = i;

		// With no assets left, the cached listener is cleared so the next asset looks it up again.
		if(_musicAssetList.Count == 0)
			_audioListenerTransform = null;
	}
	
	public static void TurnOff()
	{
		for(int i = 0; i < _musicAssetList.Count; i++) {
			_musicAssetList[i]._musicSource.Stop();
		}

		_currentActiveMusic = -1;
	}

	/// <summary>
	/// Ignores an index at or past the end of the list.
	/// </summary>
	public static void Play(int idx)
	{
		if(AudioSettings.Music)
		{
			if(idx < _musicAssetList.Count)
			{
				if(_currentActiveMusic >= 0) {
					_musicAssetList[_currentActiveMusic]._musicSource.Stop();
				}
				
				if(_musicAssetList[idx]._musicClip == null) {
					Debug.LogWarning("No audio clip in Music Asset! Do nothing!");
						return;
				}

				_musicAssetList[idx]._musicSource.Play();

				_currentActiveMusic = idx;
			}
		}
	}

	public static void Play(AudioClip clip)
	{
		if(AudioSettings.Music)
		{

			// Matches assets by clip name. If no asset has that clip, a new one is created for it.
			MusicAsset asset = FindAssetWithClip(clip);

			if(_currentActiveMusic >= 0)
				_musicAssetList[_currentActiveMusic]._musicSource.Stop();
			
			asset._musicSource.Play();
			
			_currentActiveMusic = asset._musicIdx;
		}
	}

	public static void Play(string clipName)
	{
		if(AudioSettings.Music)
		{
			// Unlike Play(AudioClip), nothing is created here when no asset has that clip name.
			MusicAsset asset = FindAssetWithClipName(clipName);
			
			if(_currentActiveMusic >= 0)
				_musicAssetList[_currentActiveMusic]._musicSource.Stop();
			
			asset._musicSource.Play();
			
			_currentActiveMusic = asset._musicIdx;
		}
	}

	private static Transform FindAudioListenerTransform()
	{
		if(_audioListenerTransform == null)
		{
			AudioListener listenner = FindObjectOfType<AudioListener>();
			_audioListenerTransform = listenner.transform;
		}
		return _audioListenerTransform;
	}

	private static MusicAsset FindAssetWithClip(AudioClip clip)
	{
		for(int i = 0; i < _musicAssetList.Count; i++)
		{
			if(_musicAssetList[i]._musicSource.clip.name == clip.name)
				return _musicAssetList[i];
		}

		// AddComponent runs Awake before the clip is assigned, so Awake is called again below to
		// put the clip on the source.
		GameObject newAssetObj = new GameObject(clip.name);
		MusicAsset newAsset = newAssetObj.AddComponent<MusicAsset>();
		newAsset._musicClip = clip;
		newAsset._musicSource = newAssetObj.AddComponent<AudioSource>();

		newAsset.Awake();

		return newAsset;
	}

	private static MusicAsset FindAssetWithClipName(string clipName)
	{
		for(int i = 0; i < _musicAssetList.Count; i++)
		{
			if(_musicAssetList[i]._musicSource.clip.name == clipName)
				return _musicAssetList[i];
		}

		Debug.LogWarning("Cannot found Music Asset instance with the clip = " + clipName);
		return null;
	}

	/// <summary>
	/// Unmuting starts the active track again, not the others.
	/// </summary>
	public static void SetMute(bool isMute)
	{
		for(int i = 0; i < _musicAssetList.Count; i++)
		{
			_musicAssetList[i]._musicSource.mute = isMute;

			if(!isMute && i == _currentActiveMusic && !_musicAssetList[i]._musicSource.isPlaying)
				_musicAssetList[i]._musicSource.Play();
		}
	}
}
