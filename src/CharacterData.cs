/*
 * Holds a hero class's tunable stats, skills, items, model, team skins and description as a Unity
 * asset; InitFrom copies every field from another instance except ownerChar.
 */
using UnityEngine;

public class CharacterData : ScriptableObject
{
    /// <summary>
    /// Not copied by InitFrom, so it keeps whatever this instance already held.
    /// </summary>
    public Character ownerChar;
    public int classID;
    public string className;
    public int baseHealth = 100;
    public float baseSpeed = 4.5f;
    public float baseAttackSpeed = 1.15f;
    public int baseAttackDamage = 10;
    public float attackRange = 3;
    public float basicAttackLength;
    public float modelScale = 4;
    public float uiScale = 1;

    //Various states
    public bool locked;

    //SKills
    public Skill[] classSkills;
    public Item[] classItems;

    public GameObject CharacterModel;
    public CharacterSkin redSkin, blueSkin;
    public Sprite CharacterAvatar;
    public string ClassDescription;

    /// <summary>
    /// Copying is shallow: the skill and item arrays, skins and Unity object references are shared
    /// with the source, so changing an array element through one instance changes it for both.
    /// </summary>
    public void InitFrom(CharacterData data)
    {
        this.classID = data.classID;
        this.className = data.className;
        this.baseHealth = data.baseHealth;
        this.baseSpeed = data.baseSpeed;
        this.baseAttackSpeed = data.baseAttackSpeed;
        this.baseAttackDamage = data.baseAttackDamage;
        this.attackRange = data.attackRange;
        this.basicAttackLength = data.basicAttackLength;
        this.modelScale = data.modelScale;
        this.uiScale = data.uiScale;
        this.locked = data.locked;
        this.classSkills = data.classSkills;
        this.classItems = data.classItems;
        this.CharacterAvatar = data.CharacterAvatar;
        this.CharacterModel = data.CharacterModel;
        this.redSkin = data.redSkin;
        this.blueSkin = data.blueSkin;
        this.ClassDescription = data.ClassDescription;
    }
}
