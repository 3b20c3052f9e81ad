using UnityEngine;
using System.Collections.Generic;

public class ItemDatabase : ScriptableObject
{
    public List<Item> Items = new List<Item>();

    public void OnEnable()
    {
        HeroInventory.OnGetAllItemData += OnGetAllItemData;
    }

    public void OnDisable()
    {
        HeroInventory.OnGetAllItemData -= OnGetAllItemData;
    }

    public Item GetItem(int id)
    {
        Item item = Items.Find(x => x.gameData.itemId == id);
        if (item == null)
            Debug.LogError("Cannot find item with id = " + id);
        return item;
    }

    /// <summary>
    /// The class's base-zero items (the first of each upgrade chain), in database order.
    /// </summary>
    public Item[] GetItemsByClass(string className)
    {
        return Items.FindAll(x => x.gameData.className == className && !Items.Exists(y => y.nextItem == x)).ToArray();
    }

    /// <summary>
    /// A category is named after its base-zero item; an unknown category gives an empty name.
    /// </summary>
    public string GetItemCategoryName(int categoryId)
    {
        Item item = Items.Find(x => x.gameData.categoryId == categoryId && !Items.Exists(y => y.nextItem == x));
        return item != null ? item.gameData.itemName : string.Empty;
    }

    public void UpdateItemDataFromLogin()
    {
        HeroInventory.Instance().GetAllItems();
    }

    /// <summary>
    /// Copies the server's item data into the matching items; items the server does not list keep
    /// theirs, and on failure nothing changes.
    /// </summary>
    public void OnGetAllItemData(bool isSuccess, InventoryItemDataResponse[] itemDataList)
    {
        if (!isSuccess)
            return;
        foreach (InventoryItemDataResponse data in itemDataList)
        {
            Item item = Items.Find(x => x.gameData.itemId == data.itemId);
            if (item == null)
                continue;
            item.gameData = data;
            item.merchandiseData.requiredLevel = data.requiredLevel;
            item.merchandiseData.itemGrade = data.itemGrade;
            item.merchandiseData.upgradeCost = data.upgradeCost;
            item.merchandiseData.goldValue = data.goldValue;
        }
    }
}
