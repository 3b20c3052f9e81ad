using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameUI;

/// <summary>
/// Grid slot for one skill, the skill counterpart of UIItemButton: it is marked equipped, equips or
/// unequips through the server, and is dragged onto the equipped-skill slots through UIDragIcon.
/// </summary>
public class UISkillButton : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static UIDragIcon iconDragged;

    public Skill _item;
    public Image icon;
    public Text slotNameText;
    [SerializeField]
    private GameObject equippedGO;

    public bool equipped;

    /// <summary>
    /// A fresh slot: not equipped.
    /// </summary>
    public void Reset()
    {
        equipped = false;
        equippedGO.SetActive(false);
    }

    /// <summary>
    /// Without isSetAPI the slot is only marked equipped (the server already has it). With isSetAPI
    /// it toggles: an equipped skill is unequipped and any other equipped, and the request is sent;
    /// fromClick also applies the reply to the local inventory.
    /// </summary>
    public void OnEquip(bool fromClick, bool isSetAPI)
    {
        bool equip = !(isSetAPI && equipped);
        if (isSetAPI)
        {
            if (fromClick) HeroInventory.OnEquipSkill += OnEquipSkill;
            if (equip) HeroInventory.Instance().SetEquippedSkill(_item);
            else HeroInventory.Instance().SetUnequippedSkill(_item);
        }
        Mark(equip);
    }

    public void OnEquipClick()
    {
        if (!equipped) OnEquip(true, true);
    }

    void OnEquipSkill(bool isSuccess, Skill skill)
    {
        HeroInventory.OnEquipSkill -= OnEquipSkill;
        if (!isSuccess)
        {
            Mark(false);
            return;
        }
        // The skill takes the first free slot.
        List<Skill> skills = new List<Skill>(HeroInventory.Instance().EquippedSkills);
        int free = skills.FindIndex(s => s == null);
        if (free >= 0) skills[free] = _item;
        else skills.Add(_item);
        while (skills.Count < 3) skills.Add(null);
        HeroInventory.Instance().RefreshEquippedSkill(skills[0], skills[1], skills[2]);
        UIHeroInventory.Instance.RefreshEquippedSkillsUI(HeroInventory.Instance().EquippedSkills);
    }

    /// <summary>
    /// Shows the equipped state and keeps the grid's list of equipped slot buttons.
    /// </summary>
    void Mark(bool equip)
    {
        UISkillButtonGroup group = GetComponentInParent<UISkillButtonGroup>();
        if (group != null && group.skillButtons != null)
        {
            int at = -1, free = -1;
            for (int i = 0; i < group.skillButtons.Length; i++)
            {
                if (group.skillButtons[i] == gameObject) at = i;
                else if (group.skillButtons[i] == null && free < 0) free = i;
            }
            if (equip && at < 0 && free >= 0)
            {
                group.skillButtons[free] = gameObject;
                group.skillSelectedCount++;
            }
            else if (!equip && at >= 0)
            {
                group.skillButtons[at] = null;
                group.skillSelectedCount--;
            }
        }
        equipped = equip;
        equippedGO.SetActive(equip);
    }

    /* Drag and Drop */
    public void OnBeginDrag(PointerEventData data)
    {
        iconDragged.SetupSkill(this);
        OnDrag(data);
    }

    public void OnDrag(PointerEventData data)
    {
        RectTransform rt = data.pointerEnter != null ? data.pointerEnter.transform as RectTransform : null;
        Vector3 globalMousePos;
        if (rt != null && RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, data.position, data.pressEventCamera, out globalMousePos))
        {
            iconDragged.transform.position = globalMousePos;
        }
    }

    /// <summary>
    /// Off a target the icon is hidden; a drop target that accepted it handles the icon itself.
    /// </summary>
    public void OnEndDrag(PointerEventData data)
    {
        if (!iconDragged.onTarget)
        {
            iconDragged.gameObject.SetActive(false);
        }
    }
}
