using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup with a weapon's details in the shop, placed at a point with one of its pointers showing.
/// </summary>
public class ShopItemDetails : MonoBehaviour
{
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Text _damageText;
    [SerializeField]
    private Text _defenceText;
    [SerializeField]
    private Text _levelText;
    [SerializeField]
    private GameObject[] _pointers;

    public void Setup(Item item, int pointerIdx, Vector3 worldPos)
    {
        _nameText.text = item.gameData.itemName;
        _damageText.text = "Damage " + item.gameData.attackDamageItem;
        _defenceText.text = "Defence " + item.gameData.defenceBonusBaseItem;
        _levelText.text = "Level " + item.merchandiseData.requiredLevel;
        for (int i = 0; i < _pointers.Length; i++)
        {
            _pointers[i].SetActive(i == pointerIdx);
        }
        transform.position = worldPos;
        gameObject.SetActive(true);
    }
}
