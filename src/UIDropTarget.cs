/*
 * Handles drops onto the weapon slot and the three skill slots of the hero inventory. While the
 * drag icon is shown, pointer enter and exit decide whether a slot accepts it by setting the
 * icon's onTarget flag and border, and OnDrop acts only when that flag is set. A weapon drop
 * equips the dragged item; a skill drop first checks the weapon binding, then fills an empty slot,
 * displaces into a free slot, replaces when all three are full, or swaps two equipped skills. Each
 * skill path writes the three-skill set to HeroInventory, keeps each slot's equippedSkill link in
 * step and repaints the large and mini slot icons.
 */
using GameUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDropTarget : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler
{
    /// <summary>
    /// The slot kind this target accepts, compared with the drag icon's targetType on pointer
    /// enter.
    /// </summary>
    public UIDragIcon.TargetType myTarget;

    /// <summary>
    /// Rebound by OnDrop and UpdateSkillsAndSlots, and read by UIEquipIcon to decide whether a drag
    /// may start from this slot.
    /// </summary>
    public UISkillButton equippedSkill; //if we are a skill target we have a skill assigned to us

    public void OnDrop(PointerEventData data)
    {
        //Droped the item
        if (UIDragIcon.Instance.onTarget) //Right target
        {
            // Slot index 0-2 derived below from Skill1-3; stays -1 for a weapon drop.
            int dragIndex = -1;
            switch (myTarget)
            {
                case UIDragIcon.TargetType.Weapon:
                    // The weapon slot hands off to the dragged item's own equip call; this target
                    // keeps no link to items.
                    UIDragIcon.Instance.selectItem.OnEquip(true);
                    break;

                case UIDragIcon.TargetType.Skill1:
                case UIDragIcon.TargetType.Skill2:
                case UIDragIcon.TargetType.Skill3:
                    Item[] items = HeroInventory.Instance().EquippedItems;
                    Item weapon = null;
                    // Takes the first equipped weapon in inventory order; any later weapon is not
                    // looked at.
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (items[i] != null && items[i].itemType == ItemType.Weapon)
                        {
                            weapon = items[i];
                            break;
                        }
                    }

                    // Only bindings above 2 must match the weapon's category, and without a weapon
                    // they are refused; skills bound to 2 or below fit any weapon.
                    if (UIDragIcon.Instance.selectSkill._item.skillData.weaponBinding > 2 && (weapon == null || UIDragIcon.Instance.selectSkill._item.skillData.weaponBinding != weapon.gameData.categoryId))
                    {
                        // A refused skill changes no slot; the icon is still hidden after the
                        // switch.
                        UINotification.Add("Cannot equip skill! The skill " + UIDragIcon.Instance.selectSkill._item.skillData.name + " is for the weapon " + DatabaseContainer.Instance.ItemDB.GetItemCategoryName(UIDragIcon.Instance.selectSkill._item.skillData.weaponBinding) + "!", Color.red);
                    }
                    else
                    {

                        // Skill1, Skill2 and Skill3 map to slots 0, 1 and 2; the final else stands
                        // for Skill3 since only skill targets reach here.
                        if (myTarget == UIDragIcon.TargetType.Skill1)
                        {
                            dragIndex = 0;
                        }
                        else if (myTarget == UIDragIcon.TargetType.Skill2)
                        {
                            dragIndex = 1;
                        }
                        else
                            dragIndex = 2;


                        //Handle when we are replacing existing skills and moving them
                        if (equippedSkill != null) //Something in our slot already
                        {
                            // Case one: the slot holds a different skill, fewer than three skills
                            // are equipped and the dragged skill is not equipped yet.
                            if (UIDragIcon.Instance.selectSkill != equippedSkill && EquippedSkillsCount() < 3 && !UIDragIcon.Instance.selectSkill.equipped) //Normal Equip + Move Current
                            {
                                print("-----------------------!!!!!! Normal Equip + Move Current !");
                                // Builds the new set from the inventory with the dragged skill in
                                // this slot; since this slot was filled and fewer than three are
                                // equipped, another slot is null to take the displaced skill.
                                Skill[] skills = new Skill[3];
                                for (int i = 0; i < 3; i++)
                                {
                                    if (dragIndex != i)
                                        skills[i] = HeroInventory.Instance().EquippedSkills[i];
                                    else
                                        skills[i] = UIDragIcon.Instance.selectSkill._item;
                                }
                                // The replaced skill takes the first empty slot, e.g. 2 when slots 0
                                // and 1 are filled.
                                int free = System.Array.IndexOf(skills, null);
                                // For example slots A, empty, C with D dropped on slot 0 give D,
                                // empty, C, and A then fills slot 1 for D, A, C; the displaced
                                // button is relinked to that slot's drop target so later swaps can
                                // find it.
                                skills[free] = equippedSkill._item;
                                UIHeroInventory.Instance.equippedSkillDropTargets[free].equippedSkill = equippedSkill;
                                // The new set is posted first; UpdateSkills is hooked to
                                // OnEquipSkill before the dragged button's equip call, and it
                                // unhooks itself on its first run.
                                HeroInventory.Instance().SetRefreshEquippedSkillPostAPI(skills[0], skills[1], skills[2]);
                                equippedSkill = UIDragIcon.Instance.selectSkill;
                                HeroInventory.OnEquipSkill += UpdateSkills;
                                UIDragIcon.Instance.selectSkill.OnEquip(false, true);

                                //Set each slot according to the set
                                for (int i = 0; i < skills.Length; i++)
                                {
                                    // Repaints all three slots at once from the local set, filled
                                    // sprite and icon for skills, empty sprite and icon for nulls,
                                    // without waiting for the reply.
                                    if (skills[i] != null)
                                    {
                                        UIHeroInventory.Instance.equippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[1];
                                        UIHeroInventory.Instance.equippedSkillIcons[i].sprite = skills[i].skillData.skillIcon;
                                        UIHeroInventory.Instance.miniEquippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[1];
                                        UIHeroInventory.Instance.miniEquippedSkillIcons[i].sprite = skills[i].skillData.skillIcon;
                                    }
                                    else
                                    {
                                        UIHeroInventory.Instance.equippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[2];
                                        UIHeroInventory.Instance.equippedSkillIcons[i].sprite = UIHeroInventory.Instance.emptySlotIcon;
                                        UIHeroInventory.Instance.miniEquippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[2];
                                        UIHeroInventory.Instance.miniEquippedSkillIcons[i].sprite = UIHeroInventory.Instance.emptySlotIcon;
                                    }
                                }
                            }
                            else if (UIDragIcon.Instance.selectSkill != equippedSkill && EquippedSkillsCount() == 3 && !UIDragIcon.Instance.selectSkill.equipped) //DeEquip + Equip Current
                            {
                                // Case two: all three are equipped, so the dragged skill
                                // overwrites this slot and the skill that was here is unequipped
                                // rather than moved.
                                print("-----------------------------!!!!!! De Equip + Equip Current !");
                                Skill[] skills = new Skill[3];
                                for (int i = 0; i < 3; i++)
                                {
                                    if (dragIndex != i)
                                        skills[i] = HeroInventory.Instance().EquippedSkills[i];
                                    else
                                        skills[i] = UIDragIcon.Instance.selectSkill._item;
                                }
                                HeroInventory.Instance().SetRefreshEquippedSkillPostAPI(skills[0], skills[1], skills[2]);
                                equippedSkill.OnEquip(false, true); //De Equip the equipped skill
                                equippedSkill = UIDragIcon.Instance.selectSkill;
                                // UpdateSkillsAndSlots is hooked here because every slot's
                                // equippedSkill link must be rebuilt from the button group once
                                // one skill leaves the set.
                                HeroInventory.OnEquipSkill += UpdateSkillsAndSlots;
                                UIDragIcon.Instance.selectSkill.OnEquip(false, true);

                                //Set each slot according to the set
                                for (int i = 0; i < skills.Length; i++)
                                {
                                    if (skills[i] != null)
                                    {
                                        UIHeroInventory.Instance.equippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[1];
                                        UIHeroInventory.Instance.equippedSkillIcons[i].sprite = skills[i].skillData.skillIcon;
                                        UIHeroInventory.Instance.miniEquippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[1];
                                        UIHeroInventory.Instance.miniEquippedSkillIcons[i].sprite = skills[i].skillData.skillIcon;
                                    }
                                    else
                                    {
                                        UIHeroInventory.Instance.equippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[2];
                                        UIHeroInventory.Instance.equippedSkillIcons[i].sprite = UIHeroInventory.Instance.emptySlotIcon;
                                        UIHeroInventory.Instance.miniEquippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[2];
                                        UIHeroInventory.Instance.miniEquippedSkillIcons[i].sprite = UIHeroInventory.Instance.emptySlotIcon;
                                    }
                                }

                            }
                            else if (UIDragIcon.Instance.selectSkill != equippedSkill && equippedSkill.equipped && UIDragIcon.Instance.selectSkill.equipped) //have both skills been equipped?
                            {
                                // Case three: both skills are already equipped, so they trade
                                // slots.
                                print("-----------------------------!!!!!! Swap Equip Slots !");
                                int selectSkillIndex = -1;
                                // Finds the dragged skill's current slot through the drop targets'
                                // links, not through the inventory.
                                for (int i = 0; i < 3; i++)
                                {
                                    if (UIHeroInventory.Instance.equippedSkillDropTargets[i].equippedSkill == UIDragIcon.Instance.selectSkill)
                                    {
                                        selectSkillIndex = i;
                                        break;
                                    }
                                }

                                Skill[] skills = new Skill[3];
                                for (int i = 0; i < 3; i++)
                                {
                                    // E.g. dragging the skill in slot 2 onto slot 0 puts it at 0,
                                    // moves this slot's skill to 2 and keeps slot 1 as it was.
                                    if (dragIndex == i)
                                        skills[i] = UIDragIcon.Instance.selectSkill._item;
                                    else if (selectSkillIndex == i)
                                        skills[i] = equippedSkill._item;
                                    else
                                        skills[i] = HeroInventory.Instance().EquippedSkills[i];
                                }
                                // When the dragged skill is linked to no slot, the built set is
                                // discarded and nothing changes.
                                if (selectSkillIndex > -1)
                                {
                                    UISkillButton temp = equippedSkill;
                                    equippedSkill = UIDragIcon.Instance.selectSkill;
                                    UIHeroInventory.Instance.equippedSkillDropTargets[selectSkillIndex].equippedSkill = temp;
                                    // The swap uses RefreshEquippedSkill with no OnEquipSkill
                                    // hook, since both links were already exchanged just above.
                                    HeroInventory.Instance().RefreshEquippedSkill(skills[0], skills[1], skills[2]);

                                    //Set each slot according to the set
                                    for (int i = 0; i < skills.Length; i++)
                                    {
                                        if (skills[i] != null)
                                        {
                                            UIHeroInventory.Instance.equippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[1];
                                            UIHeroInventory.Instance.equippedSkillIcons[i].sprite = skills[i].skillData.skillIcon;
                                            UIHeroInventory.Instance.miniEquippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[1];
                                            UIHeroInventory.Instance.miniEquippedSkillIcons[i].sprite = skills[i].skillData.skillIcon;
                                        }
                                        else
                                        {
                                            UIHeroInventory.Instance.equippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[2];
                                            UIHeroInventory.Instance.equippedSkillIcons[i].sprite = UIHeroInventory.Instance.emptySlotIcon;
                                            UIHeroInventory.Instance.miniEquippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[2];
                                            UIHeroInventory.Instance.miniEquippedSkillIcons[i].sprite = UIHeroInventory.Instance.emptySlotIcon;
                                        }
                                    }
                                }
                            }
                        }
                        //Skill never equipped. Just equip skill on supplied index
                        else
                        {
                            // An empty slot takes only a skill not yet equipped; dropping an
                            // already equipped skill onto an empty slot leaves everything as it
                            // is.
                            if (!UIDragIcon.Instance.selectSkill.equipped)
                            {
                                //Just do an equip if we have no skill in our current equipped state
                                print("--------------------------!!!!!! Normal Equip!");
                                equippedSkill = UIDragIcon.Instance.selectSkill;
                                UIDragIcon.Instance.selectSkill.OnEquipClick();
                           }
                        }
                    }
                    break;

                default:
                    break;
            }
            // Hidden after any accepted drop, whichever case ran; when onTarget is false OnDrop
            // leaves the icon alone.
            UIDragIcon.Instance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// One-shot callback for case one: it unhooks itself first so later OnEquipSkill events skip
    /// it, refreshes the inventory only on success, and repaints every slot from the inventory's
    /// skills either way.
    /// </summary>
    void UpdateSkills(bool success, Skill skill)
    {
        HeroInventory.OnEquipSkill -= UpdateSkills;
        if (success)
        {
            HeroInventory.Instance().RefreshEquippedSkillPostAPI();
        }
        Skill[] skills = HeroInventory.Instance().EquippedSkills;

        for (int i = 0; i < skills.Length; i++)
        {
            if (skills[i] != null)
            {
                UIHeroInventory.Instance.equippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[1];
                UIHeroInventory.Instance.equippedSkillIcons[i].sprite = skills[i].skillData.skillIcon;
                UIHeroInventory.Instance.miniEquippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[1];
                UIHeroInventory.Instance.miniEquippedSkillIcons[i].sprite = skills[i].skillData.skillIcon;
            }
            else
            {
                UIHeroInventory.Instance.equippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[2];
                UIHeroInventory.Instance.equippedSkillIcons[i].sprite = UIHeroInventory.Instance.emptySlotIcon;
                UIHeroInventory.Instance.miniEquippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[2];
                UIHeroInventory.Instance.miniEquippedSkillIcons[i].sprite = UIHeroInventory.Instance.emptySlotIcon;
            }
        }
    }

    /// <summary>
    /// Like UpdateSkills, but also relinks each slot's drop target to the button holding the same
    /// Skill, so the unequipped skill's old button is no longer linked to any slot.
    /// </summary>
    void UpdateSkillsAndSlots(bool success, Skill skill)
    {
        HeroInventory.OnEquipSkill -= UpdateSkillsAndSlots;
        if (success)
        {
            HeroInventory.Instance().RefreshEquippedSkillPostAPI();
        }
        Skill[] skills = HeroInventory.Instance().EquippedSkills;

        // Buttons are searched in the skill grid's group; a skill with no matching button leaves
        // its slot linked to null.
        UISkillButtonGroup skillButtonGroup = UIHeroInventory.Instance.SkillGrid.GetComponent<UISkillButtonGroup>();

        for (int i = 0; i < skills.Length; i++)
        {
            if (skills[i] != null)
            {
                UIHeroInventory.Instance.equippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[1];
                UIHeroInventory.Instance.equippedSkillIcons[i].sprite = skills[i].skillData.skillIcon;
                UIHeroInventory.Instance.miniEquippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[1];
                UIHeroInventory.Instance.miniEquippedSkillIcons[i].sprite = skills[i].skillData.skillIcon;
                UISkillButton equipped = null;
                for (int j = 0; j < skillButtonGroup.skillButtons.Length; j++)
                {
                    if (skillButtonGroup.skillButtons[j].GetComponent<UISkillButton>()._item == skills[i])
                    {
                        equipped = skillButtonGroup.skillButtons[j].GetComponent<UISkillButton>();
                        break;
                    }
                }
                UIHeroInventory.Instance.equippedSkillDropTargets[i].equippedSkill = equipped;
            }
            else
            {
                UIHeroInventory.Instance.equippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[2];
                UIHeroInventory.Instance.equippedSkillIcons[i].sprite = UIHeroInventory.Instance.emptySlotIcon;
                UIHeroInventory.Instance.equippedSkillDropTargets[i].equippedSkill = null;
                UIHeroInventory.Instance.miniEquippedSkillBgs[i].sprite = UIHeroInventory.Instance.equipBgSprites[2];
                UIHeroInventory.Instance.miniEquippedSkillIcons[i].sprite = UIHeroInventory.Instance.emptySlotIcon;
            }
        }
    }

    /// <summary>
    /// Counts non-null inventory skill slots, e.g. A, empty, C gives 2; OnDrop uses it to choose
    /// between case one and case two.
    /// </summary>
    int EquippedSkillsCount()
    {
        int count = 0;
        for (int i = 0; i < HeroInventory.Instance().EquippedSkills.Length; i++)
        {
            count += HeroInventory.Instance().EquippedSkills[i] != null?1:0;
        }
        return count;
    }

    public void OnPointerEnter(PointerEventData data)
    {
        if (UIDragIcon.Instance.gameObject.activeSelf)
        {
            // Accepts an exact kind match, or a skill flag on both sides: a Skill1 icon over a
            // Skill3 slot gives 4 and 16 against the mask 28, both nonzero, so it passes, while a
            // Weapon icon over an Armor slot fails.
            if (UIDragIcon.Instance.targetType == myTarget || ((myTarget & (UIDragIcon.TargetType.Skill1 | UIDragIcon.TargetType.Skill2 | UIDragIcon.TargetType.Skill3)) != UIDragIcon.TargetType.None && ((UIDragIcon.Instance.targetType & (UIDragIcon.TargetType.Skill1 | UIDragIcon.TargetType.Skill2 | UIDragIcon.TargetType.Skill3)) != UIDragIcon.TargetType.None)))
            {
                // Border sprite 1 marks an accepting slot and sprite 2 a refusing one.
                UIDragIcon.Instance.border.sprite = UIHeroInventory.Instance.equipBgSprites[1];
                UIDragIcon.Instance.onTarget = true;
            }
            else
            {
                UIDragIcon.Instance.border.sprite = UIHeroInventory.Instance.equipBgSprites[2];
                UIDragIcon.Instance.onTarget = false;
            }
        }
    }

    public void OnPointerExit(PointerEventData data)
    {
        if (UIDragIcon.Instance.gameObject.activeSelf)
        {
            // Leaving resets the border to the neutral sprite and clears onTarget, so a slot that
            // was left no longer counts as the drop target.
            UIDragIcon.Instance.border.sprite = UIHeroInventory.Instance.equipBgSprites[0];
            UIDragIcon.Instance.onTarget = false;
        }
    }
}
