/*
 * Skill tied to one SkillTreeUnlocks value that starts locked and takes its name from that enum
 * member.
 */
using UnityEngine;
using System;

[System.Serializable]
public class TreeSkill : Skill
{
    public SkillTreeUnlocks id;

    public TreeSkill(SkillTreeUnlocks e)
    {
        name = e.ToString();
        id = e;

        unlocked = false;
    }

    public void ChangeName()
    {
        name = Enum.GetName(typeof(SkillTreeUnlocks), id);
    }
}
