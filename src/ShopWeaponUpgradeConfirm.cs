/*
 * Confirmation panel for upgrading an item to its next grade. Assigning item fills both icons,
 * both grade labels and the upgrade cost. OnUpgradeClick then logs an analytics event and posts
 * the character and item ids to the server. On an OK reply it refreshes currency, asks
 * HeroInventory to advance the item, equips the next item when that succeeds, reloads
 * weaponSection and closes. On failure it closes the panel and shows either the no-gold dialog or
 * a red notification.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;

public class ShopWeaponUpgradeConfirm : MonoBehaviour
{
    [SerializeField]
    private GameObject _price;

    [SerializeField]
    private Text _priceText;

    [SerializeField]
    private Image _currentItemCircle;

    [SerializeField]
    private Image _currentItemIcon;

    [SerializeField]
    private Text _currentItemType;

    [SerializeField]
    private Image _nextItemCircle;

    [SerializeField]
    private Image _nextItemLine;
    
    [SerializeField]
    private Image _nextItemIcon;

    [SerializeField]
    private Text _nextItemType;

    private Item _item;
    public ShopWeaponSection weaponSection;

    [SerializeField]
    private GameObject _noGoldDialog;

    public Item item
    {
        get
        {
            return _item;
        }

        set
        {
            _item = value;
            _currentItemIcon.sprite = _item.merchandiseData.itemIcon;
            // Requires a non-null nextItem, since the right-hand side of the panel shows it.
            _nextItemIcon.sprite = _item.nextItem.merchandiseData.itemIcon;
            _currentItemType.text = "Grade " + _item.merchandiseData.itemGrade;
            _nextItemType.text = "Grade " + _item.nextItem.merchandiseData.itemGrade;
            // The price shown is the current item's upgradeCost, not the next item's.
            _priceText.text = _item.merchandiseData.upgradeCost.ToString();
        }
    }

    // Use this for initialization
    void Start()
    {

    }
	
    // Update is called once per frame
    void Update()
    {

    }

    public void OnUpgradeClick()
    {
        GameUI.LoadScreen.Instance.On("Upgrading weapon...");

        // The character id defaults to 0 when the preference has never been saved.
        int characterId = PlayerPrefs.GetInt("char_id", 0);
        int itemId = _item.gameData.itemId;

        // Send Event
        Mixpanel.SendEvent("UpgradeWeapon", new Dictionary<string, object>{{"BaseItem", itemId}});

        string itemString = JsonConvert.SerializeObject(new InventoryUpgradeRequest(characterId, itemId));

        EraDB.GameDatabase.Post(
            "https://api.game-backend.example/character/upgrades/upgradeitem", itemString,
            (HTTP.Request resp) =>
            {
                if (resp.exception == null)
                {
                
                    if (resp.response.message == "OK")
                    {
                        string message = "Upgrading weapon successful! " + resp.response.Text;
                        // Currency is fetched again from the server rather than adjusted locally
                        // after the spend.
                        CurrencyManager.RetrieveCurrencyDataFromServer();

                        print(">>>>>>>>   "+HeroInventory.Instance().EquippedItems[0].gameData.itemName +" ---- "+ _item.nextItem.gameData.itemName);

                        // Equipping happens only when SetNextItem returns true. The UI handler is
                        // added to OnEquipItem right before SetEquippedItems is called with the
                        // next item.
                        if (HeroInventory.Instance().SetNextItem(_item))
                        {
                            HeroInventory.OnEquipItem += GameUI.UIHeroInventory.Instance.OnEquipUpgradedItem;
                            HeroInventory.Instance().SetEquippedItems(_item.nextItem);
                        }

                        // The section is reloaded whether or not SetNextItem succeeded.
                        weaponSection.Reload();
                        gameObject.SetActive(false);
                        GameUI.LoadScreen.Instance.Off();
                    }
                    else
                    {
                        ErrorResponse error = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                        string message = "Upgrading weapon failed! " +error.errorMessage;
                        GameUI.LoadScreen.Instance.Off();
                        gameObject.SetActive(false);

                        // A server message containing "enough gold" opens the no-gold dialog
                        // instead of the notification.
                        if(error.errorMessage.Contains("enough gold"))
                        _noGoldDialog.SetActive(true);
                        else
                        UINotification.Add(message, Color.red);
                    }
                             
                
                }
                else
                {
                    // A transport failure always goes to a red notification, never to the no-gold
                    // dialog.
                    GameUI.LoadScreen.Instance.Off();
                    string message = "Upgrading weapon failed!  " + resp.exception.Message;
                    gameObject.SetActive(false);
                    UINotification.Add(message, Color.red);
                }
            });
    }
}
