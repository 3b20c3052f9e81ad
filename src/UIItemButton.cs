/*
 * Implements one item slot in the inventory grid: it selects on click with equip or equipped
 * panels, equips with group bookkeeping and drags through the shared static UIDragIcon. An active
 * slotEquipGO marks the slot as equipped. The parent group's selectIndex records which slot that
 * is, so OnEquip can unmark the old one before marking itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using GameUI;

public class UIItemButton : ItemButton,  
        IDragHandler, IBeginDragHandler, IEndDragHandler, IDeselectHandler
{
    public static UIDragIcon iconDragged;

    public Item _item;

    [SerializeField]
    private Image badgeImage;
    [SerializeField]
    private Image slotName;
    public Text slotNameText;
    [SerializeField]
    private Image slotEquip;
    [SerializeField]
    private GameObject equipPanel;
    [SerializeField]
    private GameObject equippedPanel;
    [SerializeField]
    private GameObject slotEquipGO;
    [SerializeField]
    private Text slotEquipText;
    [SerializeField]
    private Transform[] pointerPositions;

    /// <summary>
    /// Equipping shows the equip marker, hides the selection highlight and stores this slot's index
    /// as the group's selectIndex. Unequipping hides the marker. The badge uses itemBadge[0] when
    /// equipped and itemBadge[1] otherwise.
    /// </summary>
    public void SetEquip(bool equip) {

        var idx = 0;
        if (equip) {
            idx = 0;
            slotEquipGO.SetActive(true);
            selectedGO.SetActive(false);
            transform.parent.GetComponent<UIItemButtonGroup>().selectIndex = transform.parent.GetComponent<UIItemButtonGroup>().itemButtons.IndexOf(gameObject);
        } else {
            idx = 1;
            slotEquipGO.SetActive(false);
        }
        badgeImage.sprite = UIHeroCustomizeMenu.Instance.itemBadge[idx];
    }

    /// <summary>
    /// Hides and forgets any previously selected button, then opens the details popup anchored at
    /// pointerPositions[0].
    /// </summary>
    public void OnInfo()
    {
        if (UIItemDetails.Instance.selectButton != null)
        {
            UIItemDetails.Instance.selectButton.selectedGO.SetActive(false);
            UIItemDetails.Instance.selectButton = null;
        }
        UIItemDetails.Instance.Setup(_item, this, 0, pointerPositions[0].position);
    }

    /// <summary>
    /// Clicking the selected button again only forgets it, after its highlight and tooltip are
    /// hidden. Clicking another button selects this one, brings it to the front with
    /// SetAsLastSibling and shows the equipped panel if HeroInventory already has this item
    /// equipped, otherwise the equip panel.
    /// </summary>
    public void OnClick()
    {
        if (UIItemDetails.Instance.selectButton != null)
        {
            UIItemDetails.Instance.selectButton.selectedGO.SetActive(false);
            UIItemDetails.Instance.selectButton.dragToolTip.SetActive(false);
        }
        if (UIItemDetails.Instance.selectButton != this)
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
            selectedGO.SetActive(!selectedGO.activeSelf);
            transform.SetAsLastSibling();
            UIItemDetails.Instance.selectButton = this;
            slotNameText.text = _item.gameData.itemName;

            if (HeroInventory.Instance().EquippedItems.Contains(_item))
            {
                equippedPanel.SetActive(true);
                equipPanel.SetActive(false);
            }
            else
            {
                equipPanel.SetActive(true);
                equippedPanel.SetActive(false);
            }
        }
        else
        {
            UIItemDetails.Instance.selectButton = null;
        }


    }

    /// <summary>
    /// Does nothing if this slot is already marked equipped. With isSetAPI it attaches a one-shot
    /// handler, sends the equip request and has the inventory screen blank its skill slots.
    /// ResetSelected must run before SetEquip(true), because it unmarks the slot at the old
    /// selectIndex that SetEquip then overwrites.
    /// </summary>
    public void OnEquip(bool isSetAPI = true)
    {
        if (!slotEquipGO.activeSelf)
        {
            if(isSetAPI) {
                HeroInventory.OnEquipItem += OnEquipItem;
                HeroInventory.Instance().SetEquippedItems(_item);
                GameUI.UIHeroInventory.Instance.OnEquipItemStart();
            }
            

            if (transform.parent.GetComponent<UIItemButtonGroup>() != null)
            {
                transform.parent.GetComponent<UIItemButtonGroup>().ResetSelected();
            }
            
            SetEquip(true);
        }
    }

    public void OnEquipItem(bool isSuccess, Item itm)
    {
        // Only detaches itself; drawing the result is left to UIHeroInventory's own OnEquipItem
        // handler.
        HeroInventory.OnEquipItem -= OnEquipItem;
    }

    public void OnDeselect(BaseEventData data)
    {
        // Waits a frame so the EventSystem's new selection is known. If focus moved to a child of
        // this slot, such as a button on its panel, this slot is reselected to keep it open;
        // otherwise the slot closes.
        StartCoroutine(ExtensionMethods.DoAfterThisFrame(() =>
        {
            if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.transform.IsChildOf(transform))
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
            else
            {
                OnClose();
            }
        }));
    }
    public void OnClose()
    {
        selectedGO.SetActive(false);
        dragToolTip.SetActive(false);
    }

    /* Drag and Drop */
    public void OnBeginDrag(PointerEventData data)
    {
        // Loads this item into the shared drag icon and moves the icon to the pointer, projected
        // onto the rect under the pointer with the press camera. If the pointer is not over a
        // RectTransform, the icon keeps its position.
        iconDragged.SetupItem(this);
        RectTransform rt = null;
        if (data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
        {
            rt = data.pointerEnter.transform as RectTransform;
            Vector3 globalMousePos;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, data.position, data.pressEventCamera, out globalMousePos))
            {
                iconDragged.transform.position = globalMousePos;
            }
        }
    }
    /// <summary>
    /// Repeats the pointer projection on every drag move so the icon follows the cursor.
    /// </summary>
    public void OnDrag(PointerEventData data)
    {
        RectTransform rt = null;
        if (data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
        {
            rt = data.pointerEnter.transform as RectTransform;
            Vector3 globalMousePos;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, data.position, data.pressEventCamera, out globalMousePos))
            {
                iconDragged.transform.position = globalMousePos;
            }
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        // If onTarget is false when the drag ends, the icon is hidden; otherwise it is left as it
        // is.
        if (!iconDragged.onTarget)
        {
            iconDragged.gameObject.SetActive(false);
        }
    }

}
