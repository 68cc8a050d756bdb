/*
 * Tests of how hits land on enemies and entities in a booted level, without running frames.
 * StruckEnemy makes a 100-health enemy in front of the camera rig, registers a 10-damage hit and
 * runs one physics step to process it. The tests then read health, hit pause, camera shakes and
 * stun for each hit weight. The remaining tests call the static shake, kill and weight helpers
 * directly.
 */
using CameraShake;
using UnityEngine;
using Xunit;

public class HitTests : GameTest
{
    // An enemy of the level in front of the camera rig; no frames run, so the test does what its Start does first.
    static Enemy LevelEnemy(Character.CHARACTERWEIGHT weight)
    {
        InLevel.Boot();
        InLevel.CameraRig();
        var enemy = InLevel.Enemy(weight);
        enemy.InitializeHealth();
        return enemy;
    }

    // A hit with no hitbox lands on the enemy; the level's physics step (Character.CallPhysicsUpdate) processes it.
    static Enemy StruckEnemy(Character.CHARACTERWEIGHT weight, HITWEIGHT hitWeight)
    {
        var enemy = LevelEnemy(weight);
        // A hit for 10 taken from 100 starting health leaves 90, the figure each struck-enemy test
        // checks.
        enemy.RegisterHitEvent(new HitEvent(enemy, null, 10, Vector3.forward, enemy.transform.position, hitWeight));
        Character.CallPhysicsUpdate(enemy);
        return enemy;
    }

    [Fact]
    public void PhantomHitHurtsAnEnemyWithoutPauseShakeOrStun()
    {
        var enemy = StruckEnemy(Character.CHARACTERWEIGHT.Small, HITWEIGHT.Phantom);

        Assert.Equal(90, enemy.health);
        // A phantom hit is expected to take health but add no hit pause, start no camera shake and
        // leave the enemy unstunned.
        Assert.Equal(0, enemy.view.hitPauseAmount);
        Assert.Empty(CameraShaker.ActiveShakes);
        Assert.False(enemy.stunned);
    }

    [Fact]
    public void DefaultHitStunsASmallEnemy()
    {
        var enemy = StruckEnemy(Character.CHARACTERWEIGHT.Small, HITWEIGHT.Default);

        Assert.Equal(90, enemy.health);
        Assert.True(enemy.stunned);
        // The expected pause is read from the global settings table, indexed by the hit weight, so
        // the assertion follows whatever those settings hold.
        Assert.Equal(GlobalSettings.settings.hitPauseTime[(int)HITWEIGHT.Default], enemy.view.hitPauseAmount);
        Assert.Single(CameraShaker.ActiveShakes);
    }

    [Fact]
    public void MediumHitPausesAnEnemyForItsOwnTimeWithoutStunning()
    {
        var enemy = StruckEnemy(Character.CHARACTERWEIGHT.Small, HITWEIGHT.Medium);

        Assert.Equal(90, enemy.health);
        Assert.Equal(GlobalSettings.settings.hitPauseTime[(int)HITWEIGHT.Medium], enemy.view.hitPauseAmount);
        // This check stops the test from passing trivially if the Medium pause in settings were
        // zero.
        Assert.True(enemy.view.hitPauseAmount > 0);
        Assert.False(enemy.stunned);
    }

    [Fact]
    public void EnemyMadeIntangibleWithNoTimeStaysIntangible()
    {
        var enemy = LevelEnemy(Character.CHARACTERWEIGHT.Medium);
        var body = enemy.GetComponent<Collider>();

        enemy.MakeIntangible();
        // After 500 physics steps with no duration given, the body is expected to still be off the
        // enemy layer.
        for (int i = 0; i < 500; i++) Character.CallPhysicsUpdate(enemy);

        Assert.NotEqual(global::Enemy.LAYER, body.gameObject.layer);
    }

    [Fact]
    public void PhantomHitAsksForTheSmallestEnemyShake()
    {
        InLevel.Boot();
        var target = new GameObject("Target").AddComponent<Entity>();

        // A bare Entity target is enough here; a phantom hit is expected to ask for a shake of
        // 0.5.
        Assert.Equal(0.5f, Enemy.GetDamageShakeAmount(new HitEvent(target, null, 1, Vector3.zero, Vector3.zero, HITWEIGHT.Phantom)));
    }

    [Fact]
    public void EntityDamagedToZeroHealthIsReportedKilledOnce()
    {
        InLevel.Boot();
        var target = new GameObject("Target").AddComponent<Entity>();
        int kills = 0;
        GameManager.events.OnEntityKilled += e => kills++;

        // Damage of health + 1 takes the target past zero. TakeDamage is expected to return true
        // and OnEntityKilled to fire exactly once.
        Assert.True(target.TakeDamage(new HitEvent(target, null, target.health + 1, Vector3.zero, Vector3.zero, HITWEIGHT.Default)));

        Assert.Equal(1, kills);
    }

    [Fact]
    public void ShockAndMediumHitsCarryNoRelativeWeight()
    {
        Assert.Equal(0, HitEvent.GetRelativeHitWeight(HITWEIGHT.Shock));
        Assert.Equal(0, HitEvent.GetRelativeHitWeight(HITWEIGHT.Medium));
    }
}
