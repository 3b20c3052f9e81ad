/*
 * Fills one shop row for an upgradeable item and reports presses through OnActionButton. SetData
 * must run before OnItemAction so that _item is set. It switches between an upgrade state, with
 * the next item's name, a gold price and an enabled button, and a maxed state when nextItem is
 * null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemButton : MonoBehaviour
{
    [SerializeField]
    private Image _itemIcon;
    [SerializeField]
    private ShopItemPrice _itemPriceSection;
    [SerializeField]
    private GameObject _itemPriceMaxed;
    [SerializeField]
    private Text _itemName;
    [SerializeField]
    private Text _itemDescription;
    [SerializeField]
    private Button _actionButton;

    private Item _item;
    /// <summary>
    /// Starts as an empty delegate, so invoking it with no subscribers does nothing instead of
    /// throwing.
    /// </summary>
    public Action<Item> OnActionButton = delegate (Item a) { };

    void Start()
    {
    }

    void Update()
    {
    }

    public void SetData(Item item)
    {
        _item = item;

        string itemDesc = string.Empty;

        // A null nextItem means there is no further upgrade, so the row shows the maxed state.
        if(_item.nextItem != null)
        {
            itemDesc = _item.nextItem.gameData.itemName;

            _itemPriceSection.gameObject.SetActive(true);
            _itemPriceMaxed.gameObject.SetActive(false);

            _actionButton.interactable = true;
            _actionButton.transform.GetChild(0).gameObject.SetActive(true);

            // The price shown is the current item's upgradeCost, not a cost read from the next
            // item.
            _itemPriceSection.SetPrice(CurrencyType.GOLD, _item.merchandiseData.upgradeCost);
        }
        else
        {
            itemDesc = "N O N E !";

            _itemPriceSection.gameObject.SetActive(false);
            _itemPriceMaxed.gameObject.SetActive(true);
     
            _actionButton.interactable = false;
            _actionButton.transform.GetChild(0).gameObject.SetActive(false);
        }

        // Name and icon always come from the current item, even while the description names the
        // next one.
        _itemName.text = _item.gameData.itemName;
        _itemIcon.sprite = _item.merchandiseData.itemIcon;
        _itemDescription.text = itemDesc;
    }

    public void OnItemAction()
    {
        OnActionButton(_item);
    }
}
