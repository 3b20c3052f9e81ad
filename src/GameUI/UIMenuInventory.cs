/*
 * Fills the menu's two inventory lists from a CharacterData. Each class item and class skill gets
 * a new mini button, made from its prefab and parented under its list, and then receives its data
 * object and icon. Instance finds the scene's UIMenuInventory on first use and caches it.
 */
using UnityEngine;

namespace GameUI
{
    public class UIMenuInventory : MonoBehaviour
    {
        private static UIMenuInventory instance;
        public static UIMenuInventory Instance
        {
            get
            {
                // FindObjectOfType runs only while the cache is empty or its object has been
                // destroyed, and it returns null when no active UIMenuInventory exists.
                if (instance == null)
                {
                    instance = FindObjectOfType<UIMenuInventory>();
                }
                return instance;
            }
        }

        [SerializeField] Transform itemsList;
        [SerializeField] Transform skillsList;
        [SerializeField] GameObject itemMiniPrefab;
        [SerializeField] GameObject skillMiniPrefab;

        // Shows the class's items and skills, replacing what was listed before.
        public void LoadInventory(CharacterData data)
        {
            itemsList.ClearChildren();
            for (int i = 0; i < data.classItems.Length; i++)
            {
                UIItemButtonMini item = Instantiate(itemMiniPrefab).GetComponent<UIItemButtonMini>();
                // Passing false keeps the prefab's local layout values instead of its world
                // position, so the list's own layout places the button.
                item.transform.SetParent(itemsList, false);
                item._item = data.classItems[i];
                // The icon comes from the item's merchandise data, while the skill loop below
                // takes its icon from skill data.
                item.icon.sprite = data.classItems[i].merchandiseData.itemIcon;
            }

            skillsList.ClearChildren();
            for (int i = 0; i < data.classSkills.Length; i++)
            {
                UISkillButtonMini skill = Instantiate(skillMiniPrefab).GetComponent<UISkillButtonMini>();
                skill.transform.SetParent(skillsList, false);
                skill._item = data.classSkills[i];
                skill.icon.sprite = data.classSkills[i].skillData.skillIcon;
            }
            Debug.Log("Menu inventory loaded for " + data.className);
        }
    }
}
