/*
 * Shows a detail panel for one item next to the button that asked for it. Setup remembers the
 * button, shows only the pointer arrow picked by index, then moves and opens the panel and fills
 * in name, stats and icon. HideAll clears that button's selection marker and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemDetails : MonoBehaviour
{
    private static UIItemDetails instance;
    public static UIItemDetails Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UIItemDetails>();
            }
            return instance;
        }
    }

    public UIItemButton selectButton { get; set; }

    [SerializeField] private GameObject panel;
    [SerializeField] private Text itemName;
    [SerializeField] private Text itemStats;
    [SerializeField] private Image itemIcon;
    // One arrow per pointer side of the button.
    [SerializeField] private GameObject[] pointers;

    public void Setup(Item item, UIItemButton button, int pointerIdx, Vector3 position)
    {
        selectButton = button;
        for (int i = 0; i < pointers.Length; i++)
        {
            // An index outside the array leaves every arrow hidden.
            pointers[i].SetActive(i == pointerIdx);
        }
        panel.transform.position = position;
        panel.SetActive(true);
        itemName.text = item.gameData.itemName;
        itemStats.text = UIItemDetailsMiniPopup.Stats(item);
        itemIcon.sprite = item.merchandiseData.itemIcon;
    }

    public void HideAll()
    {
        if (selectButton != null)
        {
            // Only the button from the last Setup is unmarked, and the null check lets HideAll run
            // twice in a row.
            selectButton.selectedGO.SetActive(false);
            selectButton = null;
        }
        panel.SetActive(false);
    }
}
