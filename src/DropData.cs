/*
 * Rolls an item drop for a drop table. Roll draws 0..99 and compares it with the drop chance plus
 * player and stowaway luck bonuses. On a pass it picks an entry by weight, and DropSelection
 * spawns it through the game's drop manager. A healthy egg is skipped once the player is at the
 * egg cap.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/DropData", fileName = "NewDropData")]
public class DropData : ScriptableObject
{
    public int dropChance;
    public ItemDrop[] dropTable;

    public RollResult Roll()
    {
        RollResult toReturn = new RollResult();

        int roll = Random.Range(0, 100);
        toReturn.rollValue = roll;
        // The luck value is scaled by 100 before the cast to int, so a fractional luck such as 0.5
        // adds 50; the total is clamped to 0..100.
        int compare = Mathf.Clamp(dropChance + Player.singlePlayer.stats.addItemDropChance + (int)(PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.Luck)*100), 0, 100);

        // Random.Range(0, 100) gives 0..99. For example, a dropChance of 30 with no bonuses passes
        // 31 of 100 rolls, and even a compare of 0 passes a roll of 0.
        if (roll <= compare)
        {
            GameObject itemToDrop = DropSelection(GetRandomWeightedIndex(CollectWeights(dropTable)));
            if ( itemToDrop == null)
            {
                // When the egg cap blocks a drop, rollResult stays false even though the roll
                // passed, while rollValue is still set.
                return toReturn;
            }
            toReturn.rollResult = true;
            toReturn.spawn = itemToDrop;
            return toReturn;
        }
        toReturn.rollResult = false;
        return toReturn;
    }

    public static bool DoesRollPass(int roll, int DropChance)
    {
        // The luck value is cast to int as it is, so a fraction is truncated. For example, 0.5
        // adds 0.
        int compare = Mathf.Clamp(DropChance + (int)PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.Luck), 0, 100);
        return roll <= compare;
    }

    public GameObject DropSelection(int select)
    {
        GameObject spawn = dropTable[select].item;

        if (spawn.GetComponent<HealthyEgg>() && Player.singlePlayer.healthyEggCount >= Player.singlePlayer.maxHealthyEggCount)
        {
            return null;
        }

        return GameManager.instance.dropManager.DropItem(spawn);
    }

    public int[] CollectWeights(ItemDrop[] table)
    {
        int[] toReturn = new int[table.Length];
        for(int i = 0; i < table.Length; i++)
        {
            toReturn[i] = table[i].dropWeight;
        }
        return toReturn;
    }

    /// <summary>
    /// Draws a fresh number at each step and picks the index if it falls below that weight;
    /// otherwise it subtracts the weight and moves on, and the last index is the fallback. For
    /// example, with weights [1,3], index 0 is chosen with chance 1/4.
    /// </summary>
    public int GetRandomWeightedIndex(int[] weights)
    {
        int weightSum = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            weightSum += weights[i];
        }

        int index;
        for (index = 0; index < weights.Length - 1; ++index)
        {
            if (Random.Range(0, weightSum) < weights[index])
                break;
            weightSum -= weights[index];
        }

        return index;
    }
}
