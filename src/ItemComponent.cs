using UnityEngine;

/// <summary>
/// The behaviour on an item's prefab; Equip puts the item on a hero and returns its object.
/// </summary>
public class ItemComponent : MonoBehaviour
{
    public Item item;
    protected Hero hero;

    public virtual GameObject Equip(Hero owner, Item equippedItem)
    {
        hero = owner;
        item = equippedItem;
        transform.SetParent(owner.transform, false);
        return gameObject;
    }
}
