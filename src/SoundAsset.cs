/*
 * Holds one sound clip. When AudioSettings.Sound is on, PlayAt takes an object from the shared
 * sound pool, moves it to the given point, and gives it the clip and the looping flag. StopAll and
 * Stop(index) act on _poolObjList, and OnStopSound removes an object from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundAsset : MonoBehaviour {
	[SerializeField]
	private AudioClip _soundClip;

	private bool _isInit = false;
	private bool _isLooping = false;

	private List<SoundPoolObj> _poolObjList = new List<SoundPoolObj>();

	// Use this for initialization
	void Awake () {
		if(!_isInit)
		{
			
			_isInit = true;
		}
	}
	
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnDestroy()
	{

	}

	public void PlayAt(Vector3 position)
	{
		// When sound is turned off, nothing is taken from the pool.
		if(AudioSettings.Sound)
		{

			SoundPoolObj poolObj = AudioSettings.SoundPool.GetAndActivateObject(true) as SoundPoolObj;
			poolObj.transform.position = position;
			poolObj.soundClip = _soundClip;
			poolObj.soundSource.loop = _isLooping;
			
		}
	}

	public void OnStopSound(SoundPoolObj poolObj)
	{
		// Removing an object that is not in the list leaves the list unchanged.
		_poolObjList.Remove(poolObj);
	}

	public void StopAll()
	{
		for(int i = 0; i < _poolObjList.Count; i++)
		{
			_poolObjList[i].Stop();
		}
	}

	/// <summary>
	/// index must be within the current bounds of _poolObjList.
	/// </summary>
	public void Stop(int index)
	{
		_poolObjList[index].Stop();
	}
}
