/*
 * Pairs a skill's data with its behaviour component, pushing the data into the component on enable
 * and after each inventory refresh.
 */
using UnityEngine;

public class Skill : ScriptableObject
{
    public SkillData skillData;
    public SkillComponent skillComponent;

    public void OnEnable()
    {
        if(skillComponent != null)
        {
            skillComponent.SetData(skillData);
        }
    }

    public void FromInventorySkillData(InventorySkillDataResponse response)
    {
        skillData.FromInventorySkillData(response);
        OnEnable();
    }
}
