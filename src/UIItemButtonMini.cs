/*
 * A compact item slot whose click opens the mini details popup. It uses side 1 when its world x is
 * negative and side 0 otherwise, anchored at the matching pointer position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIItemButtonMini : MonoBehaviour
{
    public Item _item;
    public Image icon;

    public Text slotNameText;
    [SerializeField]
    private Transform[] pointerPositions;

    public void OnClick()
    {
        int i = transform.position.x < 0 ? 1 : 0;
        UIItemDetailsMini.Instance.Setup(_item, i, pointerPositions[i].position);
    }
}
