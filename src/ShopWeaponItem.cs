/*
 * A scroll-list cell that shows one shop weapon: its name, grade and icon, its attack and defense,
 * and then either a buy or upgrade price, a level requirement, or a maxed label. Assigning item
 * fills the name, icon and grade texts, then CheckPurchaseType asks HeroInventory for the item's
 * purchase status and turns it into a ShopWeaponItemType. Setting type lays out and shows or hides
 * the widgets for that state. OnBuyButton and OnUpgradeButton open one of two confirm panels, hide
 * the other, and pass it the item; the icon handlers open the details panel. The item setter must
 * run before anything reads type-dependent layout, because every state reads _item.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

public class ShopWeaponItem : EnhancedScrollerCellView {
    
    /// <summary>
    /// Local x of the current-item circle in the UPGRADE and CANNOT_UPGRADE layouts, which shifts
    /// it left to make room for the next item. The other layouts put it back at x = 0.
    /// </summary>
    const float currentItemOriPosX = -129;
    
    /// <summary>
    /// The field initializer does not run the type setter, so the widgets keep their prefab state
    /// until an item is assigned.
    /// </summary>
    private ShopWeaponItemType _type = ShopWeaponItemType.CANNOT_BUY;

    /// <summary>
    /// A value assigned in the inspector goes straight into the field and skips the setter, so
    /// nothing is filled in until code assigns item.
    /// </summary>
    [SerializeField] Item _item;
    [SerializeField] Text _itemNameText;
    [SerializeField] Image _currentItemCircle;
    [SerializeField] Image _currentItemIcon;
    [SerializeField] Text _currentItemType;
    [SerializeField] Image _currentLockedOverlay;

    [SerializeField] Image _nextItemCircle;
    [SerializeField] Image _nextItemLine;
    [SerializeField] Image _nextItemIcon;
    [SerializeField] Text _nextItemType;
    [SerializeField] Image _nextLockedOverlay;

    [SerializeField] Slider _attackSlider;
    [SerializeField] Text _attackValue;
    [SerializeField] Text _attackValuePlus;

    [SerializeField] Slider _defenseSlider;
    [SerializeField] Text _defenseValue;
    [SerializeField] Text _defenseValuePlus;

    [SerializeField] GameObject _price;
    [SerializeField] Text _priceText;
    [SerializeField] Text _nextLevelAtText;
    [SerializeField] Text _levelRequiredText;

    [SerializeField] Button _buyButton;
    [SerializeField] Button _upgradeButton;
    [SerializeField] Text _maxedText;
    [SerializeField] Text _titleText;

    /// <summary>
    /// Starts as an empty delegate, so it can be invoked without subscribers and without a null
    /// check.
    /// </summary>
    public System.Action<Item> OnActionButton = delegate(Item obj) { };

    /// <summary>
    /// Components are divided by 255 to map 0–255 channel values into Unity's 0–1 color range. This
    /// yellow colors the current grade label whenever the item is usable.
    /// </summary>
    private static Color enableBuyColor = new Color( 255f / 255f, 215f / 255f, 95f / 255f );
    /// <summary>
    /// Green, used only for the next item's grade label in the UPGRADE layout.
    /// </summary>
    private static Color enableUpgradeColor = new Color( 105f / 255f, 170f/ 255f, 102f / 255f );
    /// <summary>
    /// Used for the grade label of a locked item: the current grade in CANNOT_BUY and the next
    /// grade in CANNOT_UPGRADE.
    /// </summary>
    private static Color disableColor = Color.black;

    public Item item {
        get { return _item; }
        // Writes the fields that do not depend on purchase state, then picks the state layout.
        // When nextItem is null, the next icon and grade text keep whatever an earlier item left.
        // Only the BUY, CANNOT_BUY and MAXED layouts hide those widgets.
        set {
            _item = value;

			_itemNameText.text = _item.gameData.itemName ;
			_currentItemIcon.sprite = _item.merchandiseData.itemIcon;

            if( _item.nextItem != null ){
				_nextItemIcon.sprite = _item.nextItem.merchandiseData.itemIcon;
            }

            // Builds the label from the grade value, e.g. grade 3 gives "Grade 3".
            _currentItemType.text = "Grade " + _item.merchandiseData.itemGrade;
            if( _item.nextItem != null ){
                _nextItemType.text = "Grade " + _item.nextItem.merchandiseData.itemGrade;
            }

            // This must come last, because each type case reads _item and its nextItem to fill the
            // stats and prices.
            CheckPurchaseType( value );

		}

    }

    /// <summary>
    /// Every case sets the active state of each toggled widget, so a cell reused by the scroller
    /// keeps no visibility from its previous state. Colors are not reset in every case. UPGRADE
    /// and CANNOT_UPGRADE read _item.nextItem, so they need it to be non-null.
    /// </summary>
    public ShopWeaponItemType type {
        get { return _type; }
        // A value with no case changes no widget, but it is still stored in _type below.
        set { switch( value ){
                case ShopWeaponItemType.UPGRADE:{
                        _currentLockedOverlay.gameObject.SetActive( false );
                        _currentItemType.color = enableBuyColor;
                        // Moves only x and keeps y and z, so the circle's vertical placement from
                        // the prefab is preserved.
                        _currentItemCircle.rectTransform.localPosition = 
                            new Vector3( currentItemOriPosX, _currentItemCircle.rectTransform.localPosition.y, _currentItemCircle.rectTransform.localPosition.z );

                        _nextItemCircle.gameObject.SetActive( true );
                        _nextItemLine.gameObject.SetActive( true );
                        _nextItemIcon.gameObject.SetActive( true );
                        _nextItemType.gameObject.SetActive( true );
                        _nextLockedOverlay.gameObject.SetActive( false );
                        // Resets these to white, because CANNOT_UPGRADE blackens the grade text
                        // and a reused cell may have been in that state.
                        _nextItemCircle.color = Color.white;
                        _nextItemLine.color = Color.white;
                        _nextItemIcon.color = Color.white;
                        _nextItemType.color = enableUpgradeColor;

                        // This is the stat gain from upgrading. For example, 12.5 now and 15 next
                        // gives 2.5.
                        float attackMargin = _item.nextItem.gameData.attackDamageItem - _item.gameData.attackDamageItem ;

                        // Tests whether the margin is a whole number by comparing it with its
                        // floor. Mathf.Epsilon is tiny, so the test is close to exact equality:
                        // 3.0 gives -65, while 2.5 (floor 2) gives -110. The larger inset leaves
                        // room for the wider "+2.5". A float result like 2.9999999 counts as
                        // fractional.
                        float attackOffsetMaxX = (attackMargin >= Mathf.Floor( attackMargin ) - Mathf.Epsilon && attackMargin <= Mathf.Floor( attackMargin ) + Mathf.Epsilon ?
                                                    -65 : -110);

                        float defenseMargin = _item.nextItem.gameData.defenceBonusBaseItem - _item.gameData.defenceBonusBaseItem;
                        float defenceOffsetMaxX = (defenseMargin >= Mathf.Floor( defenseMargin ) - Mathf.Epsilon && defenseMargin <= Mathf.Floor( defenseMargin ) + Mathf.Epsilon ?
                                                    -65 : -110);

                        // The bar shows the current value as a share of the next one, e.g. 10 of
                        // 15 gives about 0.667. If the next value is zero or negative, the bar is
                        // set full at 1 and no division happens.
                        _attackSlider.value = _item.nextItem.gameData.attackDamageItem > 0 ? _item.gameData.attackDamageItem / 
                                            _item.nextItem.gameData.attackDamageItem : 1;
                        // Rounds to two decimals after the float converts to double.
                        _attackValue.text = System.Math.Round( _item.gameData.attackDamageItem,2 ).ToString() ;

                        _attackValue.rectTransform.offsetMin = new Vector2( _attackValue.rectTransform.offsetMin.x, _attackValue.rectTransform.offsetMin.y );
                        // Pulls the value text's right edge in by 65 or 110 units, so the
                        // "+margin" label beside it has space.
                        _attackValue.rectTransform.offsetMax = new Vector2( attackOffsetMaxX, _attackValue.rectTransform.offsetMax.y );
                        _attackValuePlus.gameObject.SetActive( true );
                        // Shows the gain with an explicit plus sign, e.g. "+2.5". A negative
                        // margin would read "+-1".
                        _attackValuePlus.text = "+" + System.Math.Round( attackMargin,2 ).ToString();

                        _defenseSlider.value = _item.nextItem.gameData.defenceBonusBaseItem > 0 ? _item.gameData.defenceBonusBaseItem 
                                                / _item.nextItem.gameData.defenceBonusBaseItem : 1;
                        _defenseValue.text = _item.gameData.defenceBonusBaseItem.ToString();

                        _defenseValue.rectTransform.offsetMin = new Vector2( _defenseValue.rectTransform.offsetMin.x, _defenseValue.rectTransform.offsetMin.y );
                        _defenseValue.rectTransform.offsetMax = new Vector2( defenceOffsetMaxX, _defenseValue.rectTransform.offsetMax.y );
                        _defenseValuePlus.gameObject.SetActive( true );
                        _defenseValuePlus.text = "+" + System.Math.Round( defenseMargin, 2 ).ToString();

                        // The price shown is the current item's upgradeCost, not a field of
                        // nextItem.
                        _price.SetActive( true );
                        _priceText.text = _item.merchandiseData.upgradeCost.ToString();
                        _nextLevelAtText.gameObject.SetActive( false );
                        _levelRequiredText.gameObject.SetActive( false );

                        _buyButton.gameObject.SetActive( false );
                        _upgradeButton.gameObject.SetActive( true );
                        _maxedText.gameObject.SetActive( false );

                        // In UPGRADE and BUY the title is both set and shown. The other states
                        // only hide it, so its text stays from the last state that set it.
                        _titleText.text = "Upgrade Cost";
                        _titleText.gameObject.SetActive( true );
                    }break;
                // Shows a purchasable item on its own: the circle is centered at x = 0 and every
                // next-item widget is hidden.
                case ShopWeaponItemType.BUY:{
                      _currentLockedOverlay.gameObject.SetActive( false );
                      _currentItemType.color = enableBuyColor;
                      _currentItemCircle.rectTransform.localPosition = 
                            new Vector3(0, 
                                        _currentItemCircle.rectTransform.localPosition.y, 
                                        _currentItemCircle.rectTransform.localPosition.z );

                      _nextItemCircle.gameObject.SetActive( false );
                      _nextItemLine.gameObject.SetActive( false );
                      _nextItemIcon.gameObject.SetActive( false );
                      _nextLockedOverlay.gameObject.SetActive( false );
                      _nextItemType.gameObject.SetActive( false );
                     
                      // Full bars, since there is no next value to compare against.
                      _attackSlider.value = 1;
                      _attackValue.text = _item.gameData.attackDamageItem.ToString();
                      _attackValue.rectTransform.offsetMin = new Vector2( _attackValue.rectTransform.offsetMin.x, _attackValue.rectTransform.offsetMin.y );
                      // Setting the right offset to 0 gives the value text its full width again,
                      // because the plus label is hidden.
                      _attackValue.rectTransform.offsetMax = new Vector2( 0, _attackValue.rectTransform.offsetMax.y );
                      _attackValuePlus.gameObject.SetActive( false );
                      // The hidden plus text is still refreshed when a next item exists; with no
                      // next item it keeps its earlier text.
                      if( _item.nextItem != null )
                      _attackValuePlus.text = "+" + System.Math.Round( _item.nextItem.gameData.attackDamageItem - _item.gameData.attackDamageItem, 2 ).ToString();
                      _defenseSlider.value = 1;
                      _defenseValue.text = _item.gameData.defenceBonusBaseItem.ToString();
                      _defenseValue.rectTransform.offsetMin = new Vector2( _defenseValue.rectTransform.offsetMin.x, _defenseValue.rectTransform.offsetMin.y );
                      _defenseValue.rectTransform.offsetMax = new Vector2( 0, _defenseValue.rectTransform.offsetMax.y );
                      _defenseValuePlus.gameObject.SetActive( false );
                      if( _item.nextItem != null )
                      _defenseValuePlus.text = "+" + System.Math.Round( _item.nextItem.gameData.defenceBonusBaseItem - _item.gameData.defenceBonusBaseItem, 2 ).ToString();

                      _price.SetActive( true );
                      // Buying uses goldValue, while upgrading uses upgradeCost.
                      _priceText.text = _item.merchandiseData.goldValue.ToString();
                      _nextLevelAtText.gameObject.SetActive( false );
                      _levelRequiredText.gameObject.SetActive( false );

                      _buyButton.gameObject.SetActive( true );
                      _upgradeButton.gameObject.SetActive( false );
                      _maxedText.gameObject.SetActive( false );
                      _titleText.text = "Purchase Cost";
                      _titleText.gameObject.SetActive( true );
                    }break;
                // Uses the same side-by-side layout and stat bars as UPGRADE. The next item sits
                // under its lock overlay, and the price and buttons are replaced by the next
                // item's level requirement.
                case ShopWeaponItemType.CANNOT_UPGRADE:{
                        _currentLockedOverlay.gameObject.SetActive( false );
                        _currentItemType.color = enableBuyColor;
                        _currentItemCircle.rectTransform.localPosition = 
                            new Vector3( currentItemOriPosX, _currentItemCircle.rectTransform.localPosition.y, _currentItemCircle.rectTransform.localPosition.z );

                        _nextItemCircle.gameObject.SetActive( true );
                        _nextItemLine.gameObject.SetActive( true );
                        _nextItemIcon.gameObject.SetActive( true );
                        _nextItemType.gameObject.SetActive( true );
                        _nextLockedOverlay.gameObject.SetActive( true );
                        // Only the grade text is darkened. The circle, line and icon keep whatever
                        // color they last had, which is white after an UPGRADE pass.
                        _nextItemType.color = disableColor;

                        float attackMargin = _item.nextItem.gameData.attackDamageItem - _item.gameData.attackDamageItem ;


                        float attackOffsetMaxX = (attackMargin >= Mathf.Floor( attackMargin ) - Mathf.Epsilon && attackMargin <= Mathf.Floor( attackMargin ) + Mathf.Epsilon ?
                            -65 : -110);

                        float defenseMargin = _item.nextItem.gameData.defenceBonusBaseItem - _item.gameData.defenceBonusBaseItem;
                        float defenceOffsetMaxX = (defenseMargin >= Mathf.Floor( defenseMargin ) - Mathf.Epsilon && defenseMargin <= Mathf.Floor( defenseMargin ) + Mathf.Epsilon ?
                            -65 : -110);

                        // Same ratio and zero guard as in UPGRADE.
                        _attackSlider.value = _item.nextItem.gameData.attackDamageItem > 0 ? _item.gameData.attackDamageItem / _item.nextItem.gameData.attackDamageItem : 1;
                        _attackValue.text = System.Math.Round( _item.gameData.attackDamageItem, 2 ).ToString();
                        _attackValue.rectTransform.offsetMin = new Vector2( _attackValue.rectTransform.offsetMin.x, _attackValue.rectTransform.offsetMin.y );
                        _attackValue.rectTransform.offsetMax = new Vector2( attackOffsetMaxX, _attackValue.rectTransform.offsetMax.y );
                        _attackValuePlus.gameObject.SetActive( true );
                        _attackValuePlus.text = "+" + System.Math.Round( attackMargin, 2 ).ToString();
                        _defenseSlider.value = _item.nextItem.gameData.defenceBonusBaseItem > 0 ? _item.gameData.defenceBonusBaseItem / _item.nextItem.gameData.defenceBonusBaseItem : 1;
                        _defenseValue.text = System.Math.Round( _item.gameData.defenceBonusBaseItem, 2 ).ToString() ;

                        _defenseValue.rectTransform.offsetMin = new Vector2( _defenseValue.rectTransform.offsetMin.x, _defenseValue.rectTransform.offsetMin.y );
                        _defenseValue.rectTransform.offsetMax = new Vector2( defenceOffsetMaxX, _defenseValue.rectTransform.offsetMax.y );
                        _defenseValuePlus.gameObject.SetActive( true );
                        _defenseValuePlus.text = "+" + System.Math.Round( defenseMargin, 2 ).ToString();

                        _price.SetActive( false );

                        _nextLevelAtText.gameObject.SetActive( true );
                        _levelRequiredText.gameObject.SetActive( true );
                        _nextLevelAtText.text = "Next upgrade at:";
                        // The requirement comes from the next item, e.g. a requiredLevel of 12
                        // gives "Level 12". CANNOT_BUY uses the current item's own level.
                        _levelRequiredText.text = "Level " + _item.nextItem.merchandiseData.requiredLevel.ToString();

                        _buyButton.gameObject.SetActive( false );
                        _upgradeButton.gameObject.SetActive( false );
                        _maxedText.gameObject.SetActive( false );
                        _titleText.gameObject.SetActive( false );
                    }break;
                // The current item itself is locked: the overlay is on, the grade label is black,
                // and the text shows the level at which it can be bought.
                case ShopWeaponItemType.CANNOT_BUY:{
                        _currentLockedOverlay.gameObject.SetActive( true );
                        _currentItemType.color = disableColor;
                        _currentItemCircle.rectTransform.localPosition = 
                            new Vector3(0, 
                                        _currentItemCircle.rectTransform.localPosition.y, 
                                        _currentItemCircle.rectTransform.localPosition.z );
                        _nextItemCircle.gameObject.SetActive( false );
                        _nextItemLine.gameObject.SetActive( false );
                        _nextItemIcon.gameObject.SetActive( false );
                        _nextItemType.gameObject.SetActive( false );
                        _nextLockedOverlay.gameObject.SetActive( false );

                        _attackSlider.value = 1;
                        _attackValue.text = System.Math.Round( _item.gameData.attackDamageItem, 2 ).ToString();
                        _attackValue.rectTransform.offsetMin = new Vector2( _attackValue.rectTransform.offsetMin.x, _attackValue.rectTransform.offsetMin.y );
                        _attackValue.rectTransform.offsetMax = new Vector2( 0, _attackValue.rectTransform.offsetMax.y );
                        _attackValuePlus.gameObject.SetActive( false );

                        _defenseSlider.value = 1;
                        _defenseValue.text = System.Math.Round( _item.gameData.defenceBonusBaseItem, 2 ).ToString();
                        _defenseValue.rectTransform.offsetMin = new Vector2( _defenseValue.rectTransform.offsetMin.x, _defenseValue.rectTransform.offsetMin.y );
                        _defenseValue.rectTransform.offsetMax = new Vector2( 0, _defenseValue.rectTransform.offsetMax.y );
                        _defenseValuePlus.gameObject.SetActive( false );

                        _price.SetActive( false );

                        _nextLevelAtText.gameObject.SetActive( true );
                        _levelRequiredText.gameObject.SetActive( true );
                        _nextLevelAtText.text = "Can buy at:";
                        _levelRequiredText.text = "Level " + _item.merchandiseData.requiredLevel.ToString();

                        _buyButton.gameObject.SetActive( false );
                        _upgradeButton.gameObject.SetActive( false );
                        _maxedText.gameObject.SetActive( false );
                        _titleText.gameObject.SetActive( false );
                    }break;
                // The item has no further step. Bars are full, there is no plus label, price or
                // button, and only the maxed text shows.
                case ShopWeaponItemType.MAXED:{
                        _currentLockedOverlay.gameObject.SetActive( false );
                        _currentItemType.color = enableBuyColor;
                        _currentItemCircle.rectTransform.localPosition = 
                            new Vector3(0, 
                                        _currentItemCircle.rectTransform.localPosition.y, 
                                        _currentItemCircle.rectTransform.localPosition.z );
                        _nextItemCircle.gameObject.SetActive( false );
                        _nextItemLine.gameObject.SetActive( false );
                        _nextItemIcon.gameObject.SetActive( false );
                        _nextItemType.gameObject.SetActive( false );
                        _nextLockedOverlay.gameObject.SetActive( false );

                        _attackSlider.value = 1;
                        _attackValue.text = System.Math.Round( _item.gameData.attackDamageItem, 2 ).ToString();
                        _attackValue.rectTransform.offsetMin = new Vector2( _attackValue.rectTransform.offsetMin.x, _attackValue.rectTransform.offsetMin.y );
                        _attackValue.rectTransform.offsetMax = new Vector2( 0, _attackValue.rectTransform.offsetMax.y );
                        _attackValuePlus.gameObject.SetActive( false );

                        _defenseSlider.value = 1;
                        _defenseValue.text = System.Math.Round( _item.gameData.defenceBonusBaseItem, 2 ).ToString();
                        _defenseValue.rectTransform.offsetMin = new Vector2( _defenseValue.rectTransform.offsetMin.x, _defenseValue.rectTransform.offsetMin.y );
                        _defenseValue.rectTransform.offsetMax = new Vector2( 0, _defenseValue.rectTransform.offsetMax.y );
                        _defenseValuePlus.gameObject.SetActive( false );

                        _price.SetActive( false );
                        _nextLevelAtText.gameObject.SetActive( false );
                        _levelRequiredText.gameObject.SetActive( false );
                        // These texts are written while hidden, so a later state that shows them
                        // without rewriting would display them.
                        _nextLevelAtText.text = "Can buy at:";
                        _levelRequiredText.text = "Level " + _item.merchandiseData.requiredLevel.ToString();

                        _buyButton.gameObject.SetActive( false );
                        _upgradeButton.gameObject.SetActive( false );
                        _maxedText.gameObject.SetActive( true );
                        _titleText.gameObject.SetActive( false );
                    }break;
                  
                }
            // Stored only after the layout is applied, so the getter reports the new state.
            _type = value;
	    }
    }

    /// <summary>
    /// These panel references have to be set before the click handlers run, since each handler
    /// calls into one of them.
    /// </summary>
    public ShopItemDetails details;
    public ShopWeaponBuyConfirm buyConfirm;
    public ShopWeaponUpgradeConfirm upgradeConfirm;

	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// The status is looked up for itm, but every layout reads _item, so itm should be the item
    /// this cell already holds. It is public, so it can re-run the layout for the current item
    /// without rewriting the name and icon. A status matching none of the branches leaves type and
    /// the widgets unchanged.
    /// </summary>
    public void CheckPurchaseType( Item itm ){

        // The status comes from HeroInventory's shared instance, so it reflects the hero's
        // inventory at the moment of the call.
        ItemPurchaseStatus status = HeroInventory.Instance().CheckItemPurchaseStatus( itm );
        if( status == ItemPurchaseStatus.CAN_UPGRADE ){
            type = ShopWeaponItemType.UPGRADE;
        }else if( status == ItemPurchaseStatus.CANNOT_UPGRADE ){
            type = ShopWeaponItemType.CANNOT_UPGRADE;
        }else if( status == ItemPurchaseStatus.CAN_BUY ){
            type = ShopWeaponItemType.BUY;
        }else if( status == ItemPurchaseStatus.CANNOT_BUY ){
            type = ShopWeaponItemType.CANNOT_BUY;
        }else if( status == ItemPurchaseStatus.MAX_LEVEL ){
            type = ShopWeaponItemType.MAXED;
        }
    }

    public void OnBuyButton(){

        // Hides the upgrade panel first, so only one confirm panel is open at a time.
        upgradeConfirm.gameObject.SetActive( false );

        buyConfirm.gameObject.SetActive( true );
        // Hands the panel this cell's item, not its next item.
        buyConfirm.item = this.item;

    }

    /// <summary>
    /// Mirror of OnBuyButton: it shows the upgrade panel, hides the buy panel, and passes the same
    /// item.
    /// </summary>
    public void OnUpgradeButton(){

        upgradeConfirm.gameObject.SetActive( true );

        buyConfirm.gameObject.SetActive( false );
        upgradeConfirm.item = this.item;

    }

    public void OnClickCurrentIcon(){

        // Opens the details panel for the current item, placed at the current circle's world
        // position.
        details.Setup( _item, 1, _currentItemCircle.transform.position);

    }
    public void OnClickNextIcon(){

        // Only in the UPGRADE state does the next icon respond. It still passes _item, not
        // nextItem, and only the anchor moves to the next circle's position.
        if( type == ShopWeaponItemType.UPGRADE )
        details.Setup( _item, 1, _nextItemCircle.transform.position);

    }
}
