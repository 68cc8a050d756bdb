/*
 * Supplies the NaughtyAttributes dropdown on achievementID with the id of each entry in
 * AchievementThrower.achievements, in list order.
 */
using UnityEngine;

using NaughtyAttributes;

public class BossAchievmentHelper : MonoBehaviour
{
    [Dropdown("GetIDs")] public string achievementID;
    private SaveStateKillableEntity saveState;

    public string[] GetIDs()
    {
        string[] arr = new string[AchievementThrower.achievements.Count];

        for (int i = 0, length = AchievementThrower.achievements.Count; i < length; i++)
        {
            arr[i] = AchievementThrower.achievements[i].id;
        }
        return arr;
    }
}
