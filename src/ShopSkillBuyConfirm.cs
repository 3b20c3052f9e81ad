/*
 * Buys the skill shown in the dialog. Setting skill fills the icon, name and price. OnBuyButton
 * shows the load screen and posts the skill and hero ids as JSON. In the response callback it
 * hides both the load screen and the dialog before acting on the outcome. Success needs both no
 * exception and the message "OK"; any other answer is read as an ErrorResponse.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

/// <summary>
/// Confirmation dialog for a skill, the counterpart of ShopWeaponBuyConfirm. It posts the purchase
/// and then refreshes gold, inventory and the skill list on success.
/// </summary>
public class ShopSkillBuyConfirm : MonoBehaviour {

    [SerializeField] private Image _currentSkillIcon;
    [SerializeField] private Text _currentSkillName;
    [SerializeField] private Text _priceText;
    [SerializeField] private GameObject _noGoldDialog;
    public ShopSkillSection skillSection;
    private Skill _skill;

    public Skill skill
    {
        get
        {
            return this._skill;
        }

        set
        {
            // Assign this before the dialog is used, because OnBuyButton reads _skill. A null
            // value throws at the icon line below.
            this._skill = value;
            this._currentSkillIcon.sprite = this._skill.skillData.skillIcon;
            this._currentSkillName.text = this._skill.skillData.name;
            this._priceText.text = this._skill.skillData.goldValue.ToString();
        }
    }

    public void OnBuyButton()
    {
        GameUI.LoadScreen.Instance.On("Buying skill...");
        int charID = HeroData.Instance.charId;
        int skillID = this._skill.skillData.id;
        Mixpanel.SendEvent("BuySkill", new System.Collections.Generic.Dictionary<string, object> {
            { "Skill", skillID }
        });
        string data = JsonConvert.SerializeObject(new SkillBuyEquipUnequipRequest(skillID, charID));
        EraDB.GameDatabase.Post(EraDB.InventorySkillBuyAddress, data, (resp) =>
        {
            GameUI.LoadScreen.Instance.Off();
            // The dialog closes whatever the outcome, so the no-gold dialog or the notification
            // appears on its own.
            this.gameObject.SetActive(false);
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    // Gold is reloaded from the server. The skill is added to the local inventory
                    // before the section reloads, so the reload sees it.
                    CurrencyManager.RetrieveCurrencyDataFromServer();
                    HeroInventory.Instance().BuySkill(this._skill);
                    this.skillSection.Reload();
                }
                else
                {
                    var err = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                    // A server error text that contains "enough gold" opens the no-gold dialog;
                    // any other text is shown in red.
                    if (err.errorMessage.Contains("enough gold"))
                    {
                        this._noGoldDialog.SetActive(true);
                    }
                    else
                    {
                        UINotification.Add("Buying skill failed! " + err.errorMessage, Color.red);
                    }
                }
            }
            else
            {
                UINotification.Add("Buying skill failed! " + "charId = " + charID + ", skillId = " + skillID + " " + resp.exception.Message, Color.red);
            }
        }, false, false);
    }
}
