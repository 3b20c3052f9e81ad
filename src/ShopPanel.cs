using UnityEngine;

/// <summary>
/// The shop lobby screen; activeShop shows one of its sections, which follow ShopSectionType's order.
/// </summary>
public class ShopPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _sections;

    private ShopSectionType _activeShop;

    public ShopSectionType activeShop
    {
        get { return _activeShop; }
        set
        {
            _activeShop = value;
            for (int i = 0; i < _sections.Length; i++)
            {
                _sections[i].SetActive(i == (int)value);
            }
        }
    }
}
