using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup with a skill's details in the shop, placed at a point with one of its pointers showing.
/// </summary>
public class ShopSkillDetails : MonoBehaviour
{
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Text _descriptionText;
    [SerializeField]
    private Text _cooldownText;
    [SerializeField]
    private GameObject[] _pointers;

    public void Setup(Skill skill, int pointerIdx, Vector3 worldPos)
    {
        _nameText.text = skill.skillData.name;
        _descriptionText.text = skill.skillData.description;
        _cooldownText.text = "Cooldown " + skill.skillData.cooldownPeriod + "s";
        for (int i = 0; i < _pointers.Length; i++)
        {
            _pointers[i].SetActive(i == pointerIdx);
        }
        transform.position = worldPos;
        gameObject.SetActive(true);
    }
}
