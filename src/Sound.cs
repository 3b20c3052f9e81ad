/*
 * Pairs an AudioSource with the Track SoundSystem last played on it.
 */
using UnityEngine;

public class Sound : MonoBehaviour {

    public Track track;
    public AudioSource source;
}
