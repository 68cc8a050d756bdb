/*
 * Skill tied to one SkillWorldUnlocks value that starts locked and takes its name from that enum
 * member.
 */
using UnityEngine;
using TMPro;

[System.Serializable]
public class WorldSkill : Skill
{
    public SkillWorldUnlocks id;

    public WorldSkill(SkillWorldUnlocks e)
    {
        name = e.ToString();
        id = e;

        unlocked = false;
    }

    public void ChangeName()
    {
        name = System.Enum.GetName(typeof(SkillWorldUnlocks), id);
    }
}
