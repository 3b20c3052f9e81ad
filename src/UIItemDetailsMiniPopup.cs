/*
 * A popup that is shown and hidden by its scale rather than by activation, filled with an item's
 * name, stats and icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemDetailsMiniPopup : MonoBehaviour
{
    [SerializeField] private Text itemName;
    [SerializeField] private Text itemStats;
    [SerializeField] private Image itemIcon;

    public static string Stats(Item item)
    {
        // Gives three lines, for example "Attack 12", "Defence 4" and "Level 3". UIItemDetails
        // shows the same text.
        return "Attack " + item.gameData.attackDamageItem + "\nDefence " + item.gameData.defenceBonusBaseItem
            + "\nLevel " + item.merchandiseData.requiredLevel;
    }

    // Open while scaled to one; PopupEventHandler closes it on the next press.
    public void Show(Item item, Vector3 position)
    {
        transform.position = position;
        transform.localScale = Vector3.one;
        itemName.text = item.gameData.itemName;
        itemStats.text = Stats(item);
        itemIcon.sprite = item.merchandiseData.itemIcon;
    }

    public void OnClose()
    {
        // A scale of zero hides the popup while its object stays active.
        transform.localScale = Vector3.zero;
    }
}
