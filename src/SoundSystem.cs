using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps one AudioSource object per configured clip. Each play takes the first idle source and
/// returns null when all of them are busy.
/// </summary>
public class SoundSystem : MonoBehaviour {

    /* Static instance of the SoundSystem, ensures that
     * there are no duplicate SoundSystems and that the
     * SoundSystem is a singleton.
     */
    private static SoundSystem instance;
    public static SoundSystem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SoundSystem>();
            }

            return instance;
        }
    }

    // Variable of audioclips to be set in Unity
    public AudioClip[] clips;

    // Variable of dictionary clips to be set in Start method
    private Dictionary<string, AudioClip> mClips;

    // Variable of GameObjects in code to be set in Start method
    private GameObject[] objects;

    // Starts the SoundSystem
    public void Start() {

        // Amount of Sounds to play at a time
        int numberOfSimultaneousSounds = 5;

        // Make this number whatever the current clip numbers are
        numberOfSimultaneousSounds = clips.Length;
        
        mClips = new Dictionary<string, AudioClip>(10);
        // The pool size equals the clip count, replacing the 5 set above.
        objects = new GameObject[numberOfSimultaneousSounds];
        GameObject obj;
        for (int i = 0; i < objects.Length; i++) {
            obj = new GameObject("SoundObject-" + i);
            Sound sound = obj.AddComponent<Sound>();
            sound.source = obj.AddComponent<AudioSource>();
            objects[i] = obj;
            // Clip names are dictionary keys, so two clips with the same name throw here.
            mClips.Add(clips[i].name, clips[i]);

        }
        // Needs a clip named "battleTheme". Without it this returns null and no music plays.
        Play("battleTheme", .25f, true, Track.MUSIC);
    }

     // Stop or Start the playing of a track
    public void SetActive(bool active, Track track) {
        Sound sound;
        foreach (GameObject obj in objects) {
            sound = obj.GetComponent<Sound>();
            // Only sources whose playing state differs from the request are touched. Resuming
            // calls Play, so a stopped source starts again from the beginning.
            if (track.Equals(sound.track) && sound.source.isPlaying != active)
                if (active)
                    Play(sound, false);
                else
                    Interrupt(sound, false);

        }
    }

    // Play a sound that is interrupted
    public void Play(GameObject obj, bool paused) {
        Play(obj.GetComponent<Sound>(), paused);
    }

     // Play a sound that is interrupted
    public void Play(Sound sound, bool paused) {

        // With paused set, playback continues from where Pause left it. Without it, the clip
        // restarts from the start.
        if (paused)
            sound.source.UnPause();
        else
            sound.source.Play();
    }

     // Set volume of a sound source
    public void SetVolume(GameObject obj, float volume) {
        obj.GetComponent<Sound>().source.volume = volume;
    }

     // Sets volume of a track
    public void SetVolume(Track track, float volume) {
        Sound sound;
        foreach (GameObject obj in objects) {
            sound = obj.GetComponent<Sound>();
            if (track.Equals(sound.track))
                sound.source.volume = volume;
        }
    }

     // Set volume of all tracks
    public void SetAllVolume(float volume) {
        // A null name matches every source that has a clip.
        SetAllVolume(null, volume);
    }

    // Set volume of all tracks with a certain name
    public void SetAllVolume(string name, float volume) {
        Sound sound;
        foreach (GameObject obj in objects) {
            sound = obj.GetComponent<Sound>();
            // Sources that have never played hold no clip and are skipped.
            if (sound.source.clip != null)
                if (name == null || name.Equals(sound.source.clip.name))
                    sound.source.volume = volume;
        }
    }

     // Interrupt a sound
    public void Interrupt(GameObject obj, bool pause) {
        Interrupt(obj.GetComponent<Sound>(), pause);
    }

     // Interrupt a sound
    public void Interrupt(Sound sound, bool pause){
        if(pause)
            sound.source.Pause();
        else
            sound.source.Stop();
    }

     // Interrupt all sounds
    public void InterruptAll(bool pause) {
        InterruptAll(null, pause);
    }

     // Interrupt all sounds with a certain name
    public void InterruptAll(string name, bool pause) {
        Sound sound;
        foreach (GameObject obj in objects) {
            sound = obj.GetComponent<Sound>();
            if (sound.source.clip != null)
                if (name == null || name.Equals(sound.source.clip.name))
                    Interrupt(sound, pause);
        }
    }

     // Method for calling the Main Track
    public GameObject Play(string name, Track track) {
        // Sounds without a position are placed at the main camera, so a camera tagged MainCamera
        // must exist.
        return Play(name, .7f, Camera.main.transform.position, false, track);
    }

     // Method for calling an overloaded Main Track
    public GameObject Play(string name, float volume, Track track) {
        return Play(name, volume, Camera.main.transform.position, false, track);
    }

    // Method for loading/playing a track paramaters: name of track and location
    public GameObject Play(string name, float volume, bool loop, Track track) {
        return Play(name, volume, Camera.main.transform.position, loop, track);
    }

     // Overloaded method of Play
    public GameObject Play(string name, float volume, Vector3 position, Track track) {
        return Play(name, volume, position, false, track);
    }

    // Overloaded method of Play
    public GameObject Play(string name, float volume, Vector3 position, bool loop, Track track)
    {
        // An inactive track or an unknown clip name returns null without playing anything.
        if (!track.active) { 
            return null;
        }
        AudioClip clip;
        if (!mClips.TryGetValue(name, out clip)) {
            return null;
        }

        Sound sound;
        // The first idle source wins. A looping source never becomes idle until it is stopped, so
        // it keeps its slot.
        foreach (GameObject obj in objects) {
            sound = obj.GetComponent<Sound>();
            if (!sound.source.isPlaying) { 
                obj.transform.position = position;
                sound.source.clip = clip;
                // Final volume is the requested volume times the track volume, e.g. 0.25 on a
                // track at 0.8 plays at 0.2.
                sound.source.volume = volume * track.volume;
                sound.track = track;
                sound.source.loop = loop;
                sound.source.Play();
                return obj;
            }
        }
        return null;
    }

    // Method for calling loading a track paramaters: name of track and directory of track file
    public AudioClip LoadClip(string name, string dir) {
        AudioClip clip;
        if (mClips.TryGetValue(name, out clip))
            return clip;

        clip = Resources.Load<AudioClip>(dir);
        if (clip != null) {
            mClips.Add(name, clip);
            return clip;
        }
        return null;
    }

     // Method for deleting a track paramaters: track name
    public bool DeleteClip(string name) {
        // An unknown name returns false when the lookup throws.
        try {
            mClips[name].UnloadAudioData();
            return mClips.Remove(name);
        }
        catch (KeyNotFoundException) {
            return false;
        }
    }

    // Method for clearing the track
    public void ClearClips() {
        // This only forgets names. Pooled sources keep their current clips, and clips set in the
        // inspector can no longer be played by name.
        mClips.Clear();
    }
}
