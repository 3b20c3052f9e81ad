/*
 * Stores character classes and finds them by classID; unlocked classes are filtered and sorted by
 * classID once, then cached for later playable lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClassDatabase : ScriptableObject {
    public List<CharacterData> Classes = new List<CharacterData>();
    List<CharacterData> PlayableClasses;

    public List<CharacterData> GetPlayableClasses() {
        if (PlayableClasses == null) {
            PlayableClasses = new List<CharacterData>();
        }

        // The cache is rebuilt only while it is empty. With no unlocked classes it refilters on
        // every call, and lock changes made after it fills are not seen.
        if (PlayableClasses.Count == 0) {
            PlayableClasses = Classes.FindAll(w => !w.locked);
            PlayableClasses.Sort((x, y) => x.classID.CompareTo(y.classID));
        }

        return PlayableClasses;
    }

    public CharacterData GetClass(int id) {
        return Classes.Find(w => w.classID == id);
    }

    public CharacterData GetPlayableClass(int id) {
        return GetPlayableClasses().Find(w => w.classID == id);
    }
}
