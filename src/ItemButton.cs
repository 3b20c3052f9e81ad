using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the inventory slot buttons: the icon, the selection frame and the drag tooltip.
/// </summary>
public class ItemButton : MonoBehaviour
{
    public Image icon;
    public GameObject selectedGO;
    public GameObject dragToolTip;
}
