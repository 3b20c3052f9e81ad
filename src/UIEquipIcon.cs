using GameUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIEquipIcon : MonoBehaviour,
 IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public static UIDragIcon iconDragged;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Dragging out of an equipped slot picks up that skill; empty slots ignore the drag.
    /// </summary>
    public void OnBeginDrag(PointerEventData data)
    {
        //Check this is an equipped skill, don't drag if not
        if (GetComponent<UIDropTarget>().equippedSkill == null)
            return;
        iconDragged.SetupSkill(GetComponent<UIDropTarget>().equippedSkill);
        // Starts on target because the drag begins over a valid skill slot.
        iconDragged.onTarget = true;
        RectTransform dragRectTransform = null;
        if (data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
        {
            dragRectTransform = data.pointerEnter.transform as RectTransform;

            Vector3 globalMousePos;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(dragRectTransform, data.position, data.pressEventCamera, out globalMousePos))
            {
                iconDragged.transform.position = globalMousePos;
            }
        }
    }

    public void OnDrag(PointerEventData data)
    {
        RectTransform dragRectTransform;
        if (data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
        {
            //Check color
            if (!iconDragged.onTarget)
            {
                // Shows the reject border while the pointer is off any valid target.
                iconDragged.border.sprite = UIHeroInventory.Instance.equipBgSprites[2];
            }
            dragRectTransform = data.pointerEnter.transform as RectTransform;

            Vector3 globalMousePos;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(dragRectTransform, data.position, data.pressEventCamera, out globalMousePos))
            {
                iconDragged.transform.position = globalMousePos;
            }
        }
    }

    /// <summary>
    /// Releasing off any target calls OnEquipClick on the dragged skill, which acts as the unequip
    /// for a skill dragged out of its slot.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
         //Drag fails if it fails outside of a drop target, just reevaluate and equip the item
        // An empty slot began no drag, so the icon's flag is another drag's.
        if (!iconDragged.onTarget && GetComponent<UIDropTarget>().equippedSkill != null)
        {
            iconDragged.gameObject.SetActive(false);
            iconDragged.selectSkill.OnEquipClick();
        }
    }
}
