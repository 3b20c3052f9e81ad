using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A weapon goes into its hero's right hand. OnHit is called with the characters each attack hits.
/// </summary>
public class Weapon : ItemComponent
{
    public override GameObject Equip(Hero owner, Item equippedItem)
    {
        owner.RhandWeapon = this;
        return base.Equip(owner, equippedItem);
    }

    public virtual void OnHit(List<Character> hitChars)
    {
    }
}
