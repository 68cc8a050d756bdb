/*
 * Unit checks on a StatBlock added to a bare GameObject. A named modifier adds to the ATK total
 * and the damage multiplier until it is removed. Stowaway stats are summed per type, and each call
 * replaces the previous set.
 */
using UnityEngine;
using Xunit;
using static StatBlock;

public class StatBlockTests : GameTest
{
    readonly StatBlock block;

    public StatBlockTests()
    {
        block = new GameObject("Player").AddComponent<StatBlock>();
    }

    [Fact]
    public void ModifierRaisesTheTotalAndTheDamageUntilRemoved()
    {
        var aggravation = new GameStat(StatType.ATK, 4, "Aggravation");

        block.AddNewStatModifier(aggravation);
        Assert.Equal(4, block.GetStatTotal(StatType.ATK));
        // With 4 ATK, the expected multiplier of 1.28 equals 1 + 4 × 0.07. Once the modifier is
        // removed it falls back to 1.
        Assert.Equal(1.28f, block.CalculateDamageMod(StatType.ATK, 0.07f), 4);
        // Modifiers count toward the total but not the base total.
        Assert.Equal(0, block.GetStatBaseTotal(StatType.ATK));
        Assert.Equal(0, block.GetStatTotal(StatType.DEF));

        block.RemoveStatModifier(aggravation);
        Assert.Equal(0, block.GetStatTotal(StatType.ATK));
        Assert.Equal(1f, block.CalculateDamageMod(StatType.ATK, 0.07f), 4);
    }

    [Fact]
    public void StowawayStatsAreSummedPerTypeAndReplacedOnChange()
    {
        block.SetStowawayStats(new[] { new GameStat(StatType.ATK, 2, "A"), new GameStat(StatType.ATK, 3, "B"), new GameStat(StatType.VIT, 1, "C") });
        Assert.Equal(5, block.GetStatTotal(StatType.ATK));
        // The single VIT stowaway leaves total health at 5 for an argument of 5, and the same
        // holds after the replacement.
        Assert.Equal(5f, block.CalculateTotalHealth(5));

        block.SetStowawayStats(new[] { new GameStat(StatType.VIT, 1, "C") });
        Assert.Equal(0, block.GetStatTotal(StatType.ATK));
        Assert.Equal(5f, block.CalculateTotalHealth(5));
    }
}
