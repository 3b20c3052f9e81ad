/*
 * Forces landscape-left screen orientation once, when the component starts.
 */
using UnityEngine;

public class ForceLandscape : MonoBehaviour {

	void Start () {
		Screen.orientation = ScreenOrientation.LandscapeLeft;
	}
}
