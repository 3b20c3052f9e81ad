/*
 * Holds the single floating icon that follows the pointer while an inventory item or skill is
 * dragged. SetupItem and SetupSkill load it from the source button, clear onTarget, show the
 * neutral border and set the target kind that drop targets compare against.
 */
using GameUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDragIcon : MonoBehaviour
{
    private static UIDragIcon instance;

    public Image icon;
    public Image border;

    public UIItemButton selectItem;

    public UISkillButton selectSkill;

    /// <summary>
    /// Bit flags so drop targets can test all skill slots with one mask: Skill1 is 4, Skill2 8,
    /// Skill3 16.
    /// </summary>
    public enum TargetType
    {
        None = 0,
        Armor = 1 << 0,
        Weapon = 1 << 1,
        Skill1 = 1 << 2,
        Skill2 = 1 << 3,
        Skill3 = 1 << 4
    }

    public bool isSelectItem; //whether selecting item or skill

    public bool neverDragged = true; //Have we dragged this before?

    public bool onTarget;

    public bool isIcon;

    public TargetType targetType;

    public static UIDragIcon Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UIDragIcon>();
            }
            return instance;
        }
    }

    public void Awake()
    {
        // The first instance to wake registers itself and starts hidden until a setup call shows
        // it.
        if (instance == null)
        {
            instance = this;
            gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    public void Start()
    {
    }

    public void SetupItem(UIItemButton i)
    {
        neverDragged = false;
        isSelectItem = true;
        selectItem = i;
        icon.sprite = i._item.merchandiseData.itemIcon;
        gameObject.SetActive(true);
        onTarget = false;
        border.sprite = UIHeroInventory.Instance.equipBgSprites[0];
        targetType = TargetType.Weapon;
    }

    public void SetupSkill(UISkillButton s)
    {
        neverDragged = false;
        isSelectItem = false;
        selectSkill = s;
        icon.sprite = s._item.skillData.skillIcon;
        gameObject.SetActive(true);
        onTarget = false;
        border.sprite = UIHeroInventory.Instance.equipBgSprites[0];
        // Every dragged skill starts as Skill1; drop targets accept any skill flag over any skill
        // slot.
        targetType = TargetType.Skill1;
    }
}
