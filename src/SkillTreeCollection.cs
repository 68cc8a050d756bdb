/*
 * Asset holding an ordered array of SkillTreeData entries.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New SkillTreeCollection", menuName = "Game Data/UI Stuff/SkillTreeCollection")]
public class SkillTreeCollection : ScriptableObject
{
    public SkillTreeData[] skills;
}
