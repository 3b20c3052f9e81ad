/*
 * Three shared audio channels hold a volume and an on/off flag; each setter hands the new value to
 * the SoundSystem singleton before updating the track's own field.
 */
using UnityEngine;

public class Track {

    [Range(0, 1)]
    public float volume;
    public bool active;

    /// <summary>
    /// Private, so only the class itself creates tracks.
    /// </summary>
    Track(float volume) {
        this.volume = volume;
        this.active = true;
    }

    public static readonly Track MUSIC = new Track(1f);
    public static readonly Track SFX = new Track(.6f);
    public static readonly Track VOICE = new Track(.8f);

    public void SetVolume(float volume) {
        SoundSystem.Instance.SetVolume(this, volume);
        this.volume = volume;
    }

    public void SetActive(bool active) {
        SoundSystem.Instance.SetActive(active, this);
        this.active = active;
    }
}
