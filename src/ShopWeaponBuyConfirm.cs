/*
 * Confirmation dialog for buying a weapon. Setting item fills in the icon, name and price.
 * OnBuyButton shows a loading screen, sends an analytics event and posts a JSON buy request built
 * from the stored character ID and the item ID. On an "OK" reply it refreshes currency from the
 * server, adds the item to the hero inventory and reloads the weapon section; otherwise it shows
 * either the no-gold dialog or a red notification. Every outcome hides the loader and this dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;

using Newtonsoft.Json;

public class ShopWeaponBuyConfirm : MonoBehaviour {

    [SerializeField] private Image _currentItemCircle;
    [SerializeField] private Image _currentItemIcon;
    [SerializeField] private Text _currentItemType;
    [SerializeField] private GameObject _price;
    [SerializeField] private Text _priceText;
    [SerializeField] private GameObject _noGoldDialog;
    public ShopWeaponSection weaponSection;
    private Item _item;

    public Item item
    {
        get
        {
            return this._item;
        }

        set
        {
            this._item = value;
            this._currentItemIcon.sprite = this._item.merchandiseData.itemIcon;
            this._currentItemType.text = this._item.gameData.itemName;
            this._priceText.text = this._item.merchandiseData.goldValue.ToString();
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void OnBuyButton()
    {
        GameUI.LoadScreen.Instance.On("Buying weapon...");
        // The character ID comes from PlayerPrefs key "char_id" and falls back to 0 when absent.
        int charID = PlayerPrefs.GetInt("char_id", 0);
        int itemID = this._item.gameData.itemId;
        Mixpanel.SendEvent("BuyWeapon", new System.Collections.Generic.Dictionary<string, object> {
            { "BaseItem", itemID }
        });
        string data = JsonConvert.SerializeObject(new InventoryBuyRequest(charID, itemID));
        EraDB.GameDatabase.Post("https://api.game.example/character/iapp/weapon/buy", data, (resp) => {
            // A null exception means a response arrived; the message then separates success from a
            // server error whose body is parsed as ErrorResponse.
            if (resp.exception == null)
            {
                if(resp.response.message == "OK")
                {
                    //-- Check and Refresh global gold of player
                    string message = "Buying weapon successful! " + resp.response.Text;
                    // Gold is fetched again from the server rather than deducted locally, and then
                    // the item is recorded and the list redrawn.
                    CurrencyManager.RetrieveCurrencyDataFromServer();
                    HeroInventory.Instance().BuyItem(this._item);
                    this.weaponSection.Reload();
                    this.gameObject.SetActive(false);
                    GameUI.LoadScreen.Instance.Off();
                }
                else
                {
                    var err = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                    string message = "Buying weapon failed! " + err.errorMessage;
                    GameUI.LoadScreen.Instance.Off();
                    this.gameObject.SetActive(false);
                    // A plain, case-sensitive substring check routes out-of-gold errors to the
                    // dedicated dialog.
                    if(err.errorMessage.Contains("enough gold"))
                    {
                        this._noGoldDialog.SetActive(true);
                    }
                    else
                    {
                        UINotification.Add(message, Color.red);
                    }
                }
            }
            else
            {
                GameUI.LoadScreen.Instance.Off();
                // Includes the character and weapon IDs next to the exception text to help
                // diagnosis.
                string message = "Buying weapon failed! " + "charId = " + charID + ", weaponId = " + itemID + " " + resp.exception.Message;
                this.gameObject.SetActive(false);
                UINotification.Add(message, Color.red);
            }
        }, false, false);
    }
}
