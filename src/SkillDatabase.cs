/*
 * Holds the skill list and merges per-skill data from the hero inventory into it.
 * UpdateSkillDataFromLogin asks the inventory for all skills, and the response arrives through the
 * OnGetAllSkillData event, which this asset subscribes to only while it is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using AiryUI.SignalSystem;
using AiryUI.ViewSystem;
using Models;

public class SkillDatabase : ScriptableObject
{
    public List<Skill> Skills = new List<Skill>();

    public void OnEnable()
    {
        HeroInventory.OnGetAllSkillData += OnGetAllSkillData;
    }

    public void OnDisable()
    {
        HeroInventory.OnGetAllSkillData -= OnGetAllSkillData;
    }

    /// <summary>
    /// Searches the list in order and returns the first skill whose data id matches; on a miss it
    /// logs an error and returns null.
    /// </summary>
    public Skill GetSkill(int id)
    {
        Skill skill = Skills.Find(x => x.skillData.id == id);
        if (skill != null)
            return skill;

        Debug.LogError("Cannot find skill with id = " + id);
        return null;
    }

    /// <summary>
    /// Uses the same search as GetSkill and also logs an error when the id is absent.
    /// </summary>
    public bool HasSkill(int id)
    {
        Skill skill = Skills.Find(x => x.skillData.id == id);
        if (skill != null)
            return true;

        Debug.LogError("Cannot find skill with id = " + id);
        return false;
    }

    public void UpdateSkillDataFromLogin()
    {
        HeroInventory.Instance().GetAllSkills();
    }

    public void OnGetAllSkillData(bool isSuccess, InventorySkillDataResponse[] skillDataList)
    {
        // On failure the local skill data is left unchanged.
        if (isSuccess)
        {
            // Indexes the response by id; a duplicate id makes Add throw, which leaves the rest of
            // the update unapplied.
            var level_dict = new Dictionary<int, InventorySkillDataResponse>();
            for (int i = 0; i < skillDataList.Length; ++i)
            {
                level_dict.Add(skillDataList[i].id, skillDataList[i]);
            }
            for (int i = 0; i < Skills.Count; ++i)
            {
                // A listed skill with no entry in the server response keeps its local data.
                InventorySkillDataResponse data;
                if (level_dict.TryGetValue(Skills[i].skillData.id, out data))
                    Skills[i].FromInventorySkillData(data);
            }
        }
        else
        {
        }
    }
}
