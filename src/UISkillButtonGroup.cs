using UnityEngine;

/// <summary>
/// The skill grid of the hero inventory: the (up to three) slot buttons whose skills are equipped.
/// </summary>
public class UISkillButtonGroup : MonoBehaviour
{
    public GameObject[] skillButtons = new GameObject[3];
    public int skillSelectedCount;
}
