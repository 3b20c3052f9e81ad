using UnityEngine;

/// <summary>
/// Class for the Warrior class.
/// </summary>
public class Warrior : MeleeHero {}
