/*
 * Fills one shop row from a skill's skillData (name, icon, gold price and description) and
 * forwards presses through OnActionButton, passing the skill from the last SetData call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopSkillButton : MonoBehaviour
{
    [SerializeField]
    private Image _itemIcon;
    [SerializeField]
    private ShopItemPrice _itemPriceSection;
    [SerializeField]
    private GameObject _itemPriceBought;
    [SerializeField]
    private Text _itemName;
    [SerializeField]
    private Text _itemDescription;
    [SerializeField]
    private Button _actionButton;

    private Skill _skill;
    /// <summary>
    /// Starts as an empty delegate, so a press with no subscribers does nothing.
    /// </summary>
    public Action<Skill> OnActionButton = delegate (Skill a) { };

    void Start()
    {
    }

    void Update()
    {
    }

    public void SetData(Skill skill)
    {
        _skill = skill;

        _itemName.text = _skill.skillData.name;
        _itemIcon.sprite = _skill.skillData.skillIcon;
        _itemPriceSection.SetPrice(CurrencyType.GOLD, _skill.skillData.goldValue);
       
        _itemDescription.text = _skill.skillData.description;
    }

    public void OnItemAction()
    {
        // Passes null if SetData has not run yet.
        OnActionButton(_skill);
    }
}
