/*
 * A single reward icon in the level-up dialog. SetData records the reward's type and id, puts its
 * sprite on the image and makes the image visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLevelUpIcon : MonoBehaviour
{

    private LevelUpIconType _iconType;
    private int _id;
    [SerializeField]
    private Image _iconImg;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// The image object is switched on here, so the prefab can keep it hidden until data arrives.
    /// </summary>
    public void SetData(LevelUpIconType iconType, int iconId, Sprite iconSprite)
    {
        _iconType = iconType;
        _id = iconId;
        _iconImg.sprite = iconSprite;
        _iconImg.gameObject.SetActive(true);
    }
}
