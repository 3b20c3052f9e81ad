/*
 * Shows one skill as a cell in the shop scroller. Assigning a skill fills in the name, icon, price
 * and level text, then asks the hero inventory for the skill's purchase status and turns it into a
 * display state. The type setter then shows or hides the lock image, price, requirement labels and
 * buy button for that state. Clicking the icon opens the shared details panel, and the buy button
 * opens the shared confirmation dialog with this skill. The owning section sets details and
 * buyConfirm on every cell it hands out, so both must be set before any click.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

public class ShopSkillItem : EnhancedScrollerCellView {
    [SerializeField] private Text _skillNameText;
    [SerializeField] private Text _levelText;
    [SerializeField] private Image _currentSkillIcon;
    [SerializeField] private Image _lockedImage;
    [SerializeField] private GameObject _price;
    [SerializeField] private Text _priceText;
    [SerializeField] private Text _nextLevelAtText;
    [SerializeField] private Text _levelRequiredText;
    [SerializeField] private Button _buyButton;
    [SerializeField] private Skill _skill;
    public ShopSkillBuyConfirm buyConfirm;
    public ShopSkillDetails details;
    /// <summary>
    /// Starts as CANNOT_BUY_LEVEL, but widgets only change through the setter. That happens when a
    /// skill is assigned.
    /// </summary>
    private ShopSkillItemType _type = ShopSkillItemType.CANNOT_BUY_LEVEL;

    private static Color enableBuyColor = new Color(255.0f / 255.0f, 215.0f / 255.0f, 95.0f / 255.0f);
    private static Color enableUpgradeColor = new Color(105.0f / 255.0f, 170.0f / 255.0f, 102.0f / 255.0f);
    private static Color disableColor = Color.black;

    public Skill skill
    {
        get
        {
            return (this._skill);
        }

        // _skill must be stored before CheckPurchaseType runs, because the type setter reads
        // _skill.skillData for the requirement labels. The level text is rewritten here first, so
        // a recycled cell that last showed "Purchased!" shows "Level N" again unless the new skill
        // is also bought.
        set
        {
            this._skill = value;
            this._skillNameText.text = this._skill.skillData.name;
            this._currentSkillIcon.sprite = this._skill.skillData.skillIcon;
            this._priceText.text = this._skill.skillData.goldValue.ToString();
            this._levelText.text = "Level " + this._skill.skillData.requiredLevel.ToString();
            this.CheckPurchaseType(value);
        }
    }

    public ShopSkillItemType type
    {
        get
        {
            return this._type;
        }

        // Each case sets the lock image, price, both requirement labels and the buy button, so a
        // recycled cell never keeps stale visibility from its previous state. A value outside the
        // four cases changes no widgets but is still stored.
        set
        {
            switch (value)
            {
                case ShopSkillItemType.BOUGHT:
                    this._lockedImage.gameObject.SetActive(false);
                    this._price.SetActive(false);
                    this._nextLevelAtText.gameObject.SetActive(false);
                    this._levelRequiredText.gameObject.SetActive(false);
                    this._levelText.text = "Purchased!";
                    this._buyButton.gameObject.SetActive(false);
                    break;

                case ShopSkillItemType.CANNOT_BUY_LEVEL:
                    this._lockedImage.gameObject.SetActive(true);
                    this._price.SetActive(false);
                    this._nextLevelAtText.gameObject.SetActive(true);
                    this._levelRequiredText.gameObject.SetActive(true);
                    this._nextLevelAtText.text = "Level required:";
                    this._levelRequiredText.text = "Level " + this._skill.skillData.requiredLevel.ToString();
                    this._buyButton.gameObject.SetActive(false);
                    break;

                case ShopSkillItemType.CANNOT_BUY_ITEM:
                    this._lockedImage.gameObject.SetActive(true);
                    this._price.SetActive(false);
                    this._nextLevelAtText.gameObject.SetActive(true);
                    this._levelRequiredText.gameObject.SetActive(true);
                    this._nextLevelAtText.text = "Gear required:";

                    // For gear-locked skills, the label shows the item database's category name
                    // for the skill's weaponBinding, not a level.
                    this._levelRequiredText.text = DatabaseContainer.Instance.ItemDB.GetItemCategoryName(this._skill.skillData.weaponBinding);

                    this._buyButton.gameObject.SetActive(false);
                    break;

                case ShopSkillItemType.BUY:
                    this._lockedImage.gameObject.SetActive(false);
                    this._price.SetActive(true);
                    this._nextLevelAtText.gameObject.SetActive(false);
                    this._levelRequiredText.gameObject.SetActive(false);
                    this._buyButton.gameObject.SetActive(true);
                    break;
            }

            this._type = value;
        }
    }

    void Start()
    {
    }

    void Update()
    {

    }

    public void OnClickIcon()
    {
        // Places the details panel 50 units to the right of the icon's world position; the second
        // argument is always 1 here.
        this.details.Setup(this.skill, 1, this._currentSkillIcon.transform.position + new Vector3(50.0f, 0.0f, 0.0f));
    }

    public void CheckPurchaseType(Skill skl)
    {
        // The four inventory statuses map one-to-one onto display states; any other status leaves
        // the current type and widgets untouched.
        SkillPurchaseStatus status = HeroInventory.Instance().CheckSkillPurchaseStatus(skl);

        switch (status)
        {
            case SkillPurchaseStatus.CAN_BUY:
                this.type = ShopSkillItemType.BUY;

                break;

            case SkillPurchaseStatus.CANNOT_BUY_LEVEL:
                this.type = ShopSkillItemType.CANNOT_BUY_LEVEL;

                break;

            case SkillPurchaseStatus.CANNOT_BUY_ITEM:
                this.type = ShopSkillItemType.CANNOT_BUY_ITEM;

                break;

            case SkillPurchaseStatus.BOUGHT:
                this.type = ShopSkillItemType.BOUGHT;

                break;
        }
    }

    public void OnBuyButton()
    {
        // The dialog is activated before it receives the skill, so its skill setter runs on an
        // active object.
        this.buyConfirm.gameObject.SetActive(true);
        this.buyConfirm.skill = this._skill;
    }
}
