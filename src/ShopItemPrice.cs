using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Price badge of a shop entry: the amount and the icon of its currency.
/// </summary>
public class ShopItemPrice : MonoBehaviour
{
    [SerializeField]
    private Text _priceText;
    [SerializeField]
    private GameObject _goldIcon;
    [SerializeField]
    private GameObject _rubyIcon;

    public void SetPrice(CurrencyType currency, int price)
    {
        _priceText.text = price.ToString();
        _goldIcon.SetActive(currency == CurrencyType.GOLD);
        _rubyIcon.SetActive(currency == CurrencyType.RUBY);
    }
}
