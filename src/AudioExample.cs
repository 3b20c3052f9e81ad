/*
 * While the left mouse button is held, the hold time builds up. On release, a pooled click object
 * is placed and the sound is played at the cursor's world position, pushed deeper the longer the
 * button was held.
 */
using UnityEngine;

public class AudioExample : MonoBehaviour {
	[SerializeField]
	private SoundAsset _sound;
	[SerializeField]
	private ExampleSoundClickObj _clickObjPrefab;

	private bool _isMouseClick = false;
	private float _clickValue = -1f;

	// Use this for initialization
	void Start () {
		// Creates the pool with 5 objects, which Update later fetches by name.
		Pool.GetOrCreatePool(_clickObjPrefab.gameObject, 5);
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButton(0)) 
			_isMouseClick = true;
		else 
			_isMouseClick = false;

		if(_isMouseClick) {
			// -1 marks "no press pending". On the first held frame, Max lifts it to 0 before time
			// is added.
			_clickValue = Mathf.Max(_clickValue, 0f);
			_clickValue += Time.deltaTime;
		}
		else if(_clickValue > -0.999f) {
			// The z value is the distance in front of the camera, so a 0.5 second hold places the
			// object 0.5 units deep.
			Vector3 position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _clickValue);
			position = Camera.main.ScreenToWorldPoint(position);

			Pool p = Pool.GetPool("ExampleSoundClickObj");
			ExampleSoundClickObj obj = p.GetAndActivateObject(true) as ExampleSoundClickObj;
			obj.transform.position = position;

			_sound.PlayAt(position);
			_clickValue = -1f;
		}
	}
}
