using UnityEngine;

/// <summary>
/// An equipment item: its server data, its shop data and the prefab it equips. nextItem is the
/// item it upgrades into; the first item of a chain is its base-zero item.
/// </summary>
public class Item : ScriptableObject
{
    public InventoryItemDataResponse gameData = new InventoryItemDataResponse();
    public ItemMerchandiseData merchandiseData = new ItemMerchandiseData();
    public ItemSceneData sceneData = new ItemSceneData();
    public ItemType itemType;
    public Item nextItem;

    public Item GetBaseZeroItem()
    {
        foreach (Item item in FindObjectsOfType<Item>())
        {
            if (item.nextItem == this)
                return item.GetBaseZeroItem();
        }
        return this;
    }
}

[System.Serializable]
public class ItemMerchandiseData
{
    public Sprite itemIcon;
    public int requiredLevel;
    public int itemGrade;
    public int upgradeCost;
    public int goldValue;
}

[System.Serializable]
public class ItemSceneData
{
    public GameObject itemComponentPrefab;
}
