/*
 * A smaller form of the item details. It shows the chosen pointer arrow and hands the item and
 * position to its popup, which fills and opens itself.
 */
using UnityEngine;

public class UIItemDetailsMini : MonoBehaviour
{
    private static UIItemDetailsMini instance;
    public static UIItemDetailsMini Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UIItemDetailsMini>();
            }
            return instance;
        }
    }

    [SerializeField] private UIItemDetailsMiniPopup popup;
    // One arrow per pointer side of the button.
    [SerializeField] private GameObject[] pointers;

    public void Setup(Item item, int pointerIdx, Vector3 position)
    {
        for (int i = 0; i < pointers.Length; i++)
        {
            // An out-of-range index hides every arrow.
            pointers[i].SetActive(i == pointerIdx);
        }
        popup.Show(item, position);
    }
}
