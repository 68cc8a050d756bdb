/*
 * Drives enemies through a stepped engine loop to check sight and aggro, death with currency and
 * item drops, combat music, persistent player hitboxes and a boss encounter. The Enemy helper
 * builds an inactive enemy with body, hurtbox, view and an idle and a chase state that point at
 * each other, lets a test adjust it through a callback, then activates it. Every test builds the
 * player rig first and ends by asserting the rig recorded no exceptions.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    // An enemy as its prefab holds it, with its AI states on children: it idles until it sees the player, then chases.
    static Enemy Enemy(Vector3 position, Vector3 facing, Action<Enemy> prefab = null)
    {
        var go = new GameObject("Enemy");
        // Inactive until every part, field and the callback's changes are in place, so the
        // components' start-up code only runs on a finished enemy.
        go.SetActive(false);
        go.layer = global::Enemy.LAYER;
        go.transform.position = position;
        go.transform.rotation = Quaternion.LookRotation(facing);
        go.AddComponent<Rigidbody>();
        go.AddComponent<CapsuleCollider>();
        InLevel.Part(go, "Hurtbox").AddComponent<SphereCollider>().gameObject.AddComponent<Hurtbox>();
        var view = InLevel.Part(go, "View");
        view.AddComponent<Animator>();
        view.AddComponent<EnemyView>();
        InLevel.Part(view, "Body").AddComponent<MeshRenderer>();
        Program.Fill(view);
        var chase = InLevel.Part(go, "Chase").AddComponent<ChaseState>();
        var idle = InLevel.Part(go, "Idle").AddComponent<IdleState>();
        Program.Fill(chase.gameObject);
        Program.Fill(idle.gameObject);
        idle.nextState = chase;
        chase.nextState = idle;
        // Both ends are 100, so within the few seconds a test steps, chase is not expected to hand
        // back to idle.
        chase.minChaseTime = new Vector2(100, 100);
        var enemy = go.AddComponent<Enemy>();
        Program.Saved(enemy);
        enemy.stats = ScriptableObject.CreateInstance<EnemyStats>();
        enemy.stats.startingHealth = 100;
        // The tests put the enemy 10 units along z, inside the radius of 20, facing back toward
        // the origin when it should react.
        enemy.stats.teltavexRadius = 20;
        enemy.stats.visualTeltavexAngle = 60;
        // The idle state serves as the starting, default and idle state alike.
        enemy.p_startingState = enemy.p_defaultState = enemy.p_idleState = idle;
        prefab?.Invoke(enemy);
        go.SetActive(true);
        return enemy;
    }

    [Fact]
    public void EnemyThatSeesThePlayerInRangeAggroesAndChases()
    {
        PlayerRig.Build();
        var enemy = Enemy(new Vector3(0, 1, 10), Vector3.back);
        EngineLoop.Frames(10, 0.02f);

        Assert.True(enemy.teltavex);
        Assert.IsType<ChaseState>(enemy.currentAIState);
        Assert.True(enemy.pathfinding);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    [Fact]
    public void EnemyStruckToZeroHealthDiesAndDropsItsClipsAndItem()
    {
        PlayerRig.Build();
        var enemy = Enemy(new Vector3(0, 1, 10), Vector3.forward);
        // Both ends are 5, so the kill is expected to add exactly 5 clips.
        enemy.stats.clipDrops = new Vector2(5, 5);
        var loot = new GameObject("Bloodstar");
        EngineLoop.MakePrefab(loot);
        var drop = ScriptableObject.CreateInstance<DropData>();
        drop.dropChance = 100;
        drop.dropTable = new[] { new ItemDrop(loot, 1) };
        enemy.dropData = new[] { drop };
        // The GameManager prefab's parts that run the views' late update (hit pauses) and drop the loot.
        ParticleManager.instance.breadClips.AddComponent<ParticleSystem>();
        ParticleManager.instance.deathSmoke.AddComponent<ParticleSystem>();
        // Adds a DropManager only when the GameManager has none.
        if (GameManager.instance.dropManager == null) GameManager.instance.dropManager = GameManager.instance.gameObject.AddComponent<DropManager>();
        EngineLoop.Frames(5, 0.02f);
        // Read after the 5 settle frames, so the final assert compares only what the kill adds.
        int clips = CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.Clips);
        int kills = 0;
        // Hooked after setup, so only the kill is counted and exactly one is expected.
        GameManager.events.OnEntityKilled += e => kills++;

        // 150 damage against a starting health of 100, enough to kill in one hit.
        enemy.RegisterHitEvent(new HitEvent(enemy, null, 150, Vector3.forward, enemy.transform.position, HITWEIGHT.Default));
        EngineLoop.Frames(200, 0.02f);

        Assert.True(enemy.dead);
        Assert.Equal(1, kills);
        Assert.Equal(clips + 5, CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.Clips));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "Bloodstar(Clone)");
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    [Fact]
    public void CombatMusicStartsNearAggroedEnemiesAndEndsASecondAfterTheLastActiveOneDies()
    {
        PlayerRig.Build();
        var fighting = Enemy(new Vector3(0, 1, 10), Vector3.back, e => e.stats.combatMusicWeight = 6);
        var leftBehind = Enemy(new Vector3(3, 1, 10), Vector3.back, e => e.stats.combatMusicWeight = 6);
        ParticleManager.instance.breadClips.AddComponent<ParticleSystem>();
        ParticleManager.instance.deathSmoke.AddComponent<ParticleSystem>();
        EngineLoop.Frames(10, 0.02f);
        // One enemy seeing the player is expected to set the inCombat parameter to 1.
        Assert.Equal(1, AudioManager.GetParameter("inCombat"));

        // The other enemy's section unloads; it stays listed but is no longer active.
        leftBehind.gameObject.SetActive(false);
        fighting.RegisterHitEvent(new HitEvent(fighting, null, 150, Vector3.forward, fighting.transform.position, HITWEIGHT.Default));
        // 60 frames of 0.02 s is 1.2 s, just past the one second the music waits after the last
        // active enemy dies.
        EngineLoop.Frames(60, 0.02f);

        Assert.True(fighting.dead);
        Assert.Equal(0, AudioManager.GetParameter("inCombat"));
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    [Fact]
    public void PersistentHitboxHitsAnEnemyStandingInItOnceEachCooldown()
    {
        PlayerRig.Build();
        var enemy = InLevel.Enemy(Character.CHARACTERWEIGHT.Large);
        enemy.transform.position = new Vector3(0, 1, 1.5f);
        EngineLoop.Frames(5, 0.02f);
        var fork = PlayerRig.attackHitbox;
        fork.isPersistentHitbox = true;
        // With 0.5 s between hits, 20 frames (0.4 s) allow one hit, 100 to 90, and 20 more (0.8 s
        // in all) a second, 90 to 80, so each hit takes 10.
        fork.timeBetweenHits = 0.5f;

        fork.gameObject.SetActive(true);
        EngineLoop.Frames(20, 0.02f);
        Assert.Equal(90, enemy.health);

        EngineLoop.Frames(20, 0.02f);
        Assert.Equal(80, enemy.health);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    [Fact]
    public void BossThatSeesThePlayerRaisesItsFogWallAndHealthBar()
    {
        PlayerRig.Build();
        var bar = new GameObject("BossHealthBar");
        // Built inactive, made a prefab, then reactivated; the HUD is expected to make its active
        // boss bar from it with the enemy as entity.
        bar.SetActive(false);
        bar.AddComponent<RectTransform>();
        bar.AddComponent<Animator>();
        var bossBar = bar.AddComponent<BossHealthBar>();
        bossBar.bossNameText = InLevel.Label(bar, "Name");
        bossBar.flashFillRect = InLevel.Part(bar, "FlashFill").AddComponent<RectTransform>();
        Program.Fill(bar);
        EngineLoop.MakePrefab(bar);
        bar.SetActive(true);
        GUIManager.instance.HUD.bossHealthBarPrefab = bar;
        Boss boss = null;
        var enemy = Enemy(new Vector3(0, 1, 10), Vector3.back, e =>
        {
            boss = e.gameObject.AddComponent<Boss>();
            // Fills the boss's private serialized enemy field with the enemy being built.
            InLevel.Serialized(boss, "enemy", e);
            Program.Saved(boss);
            boss.bossName = "Boss_Test";
            boss.seenChoice.shallowsChoice = ProgressData.ShallowsProgress.NephroSeen;
            boss.fogWall = InLevel.Part(e.gameObject, "FogWall").transform;
            boss.fogWall.gameObject.SetActive(false);
            // The fog wall is detached from the enemy and left inactive; sight of the player
            // within 15 frames is expected to switch it on and mark NephroSeen in the save.
            boss.fogWall.SetParent(null);
        });
        Assert.False(boss.fogWall.gameObject.activeSelf);

        EngineLoop.Frames(15, 0.02f);

        Assert.True(enemy.teltavex);
        Assert.True(boss.fogWall.gameObject.activeSelf);
        Assert.Contains(boss, Boss.currentActiveBosses);
        Assert.True(CrabFile.current.progressData[ProgressData.ShallowsProgress.NephroSeen].unlocked);
        Assert.Equal(enemy, GUIManager.instance.HUD.activeBossHealthBar.entity);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }
}
