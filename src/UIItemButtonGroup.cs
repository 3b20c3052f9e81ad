/*
 * Holds the slot objects of a grid and the index of the slot marked equipped. ResetSelected
 * unmarks that slot and ignores -1 or an out-of-range index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;

public class UIItemButtonGroup : MonoBehaviour
{

    public List<GameObject> itemButtons;
    public int selectIndex = -1;

    public void ResetSelected() {

        if (selectIndex > -1 && selectIndex < itemButtons.Count) {
            itemButtons[selectIndex].GetComponent<UIItemButton>().SetEquip(false);
        }
    }



}
