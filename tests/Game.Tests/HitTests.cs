using System.Reflection;
using CameraShake;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HitTests : GameTest
{
    // An enemy of the level, as its prefab holds it: a body with a collider, a view with the animator and a mesh.
    static Enemy LevelEnemy(Character.CHARACTERWEIGHT weight)
    {
        InLevel.Boot();
        InLevel.CameraRig();
        var go = new GameObject("Enemy");
        go.SetActive(false);
        go.layer = global::Enemy.LAYER;
        go.AddComponent<Rigidbody>();
        go.AddComponent<CapsuleCollider>();
        var view = new GameObject("View");
        view.transform.SetParent(go.transform, false);
        view.AddComponent<Animator>();
        view.AddComponent<EnemyView>();
        var body = new GameObject("Body");
        body.transform.SetParent(view.transform, false);
        body.AddComponent<MeshRenderer>();
        var enemy = go.AddComponent<Enemy>();
        enemy.stats = ScriptableObject.CreateInstance<EnemyStats>();
        enemy.stats.startingHealth = 100;
        enemy.stats.weight = weight;
        go.SetActive(true);
        // What its Start does first: no frames run once the camera rig is made.
        enemy.InitializeHealth();
        return enemy;
    }

    // A hit with no hitbox lands on the enemy; the level's physics step (Character.CallPhysicsUpdate) processes it.
    static Enemy StruckEnemy(Character.CHARACTERWEIGHT weight, HITWEIGHT hitWeight)
    {
        var enemy = LevelEnemy(weight);
        enemy.RegisterHitEvent(new HitEvent(enemy, null, 10, Vector3.forward, enemy.transform.position, hitWeight));
        Character.CallPhysicsUpdate(enemy);
        return enemy;
    }

    [Fact]
    public void PhantomHitHurtsAnEnemyWithoutPauseShakeOrStun()
    {
        var enemy = StruckEnemy(Character.CHARACTERWEIGHT.Small, HITWEIGHT.Phantom);

        Assert.Equal(90, enemy.health);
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
        Assert.Equal(GlobalSettings.settings.hitPauseTime[(int)HITWEIGHT.Default], enemy.view.hitPauseAmount);
        Assert.Single(CameraShaker.ActiveShakes);
    }

    [Fact]
    public void MediumHitPausesAnEnemyForItsOwnTimeWithoutStunning()
    {
        var enemy = StruckEnemy(Character.CHARACTERWEIGHT.Small, HITWEIGHT.Medium);

        Assert.Equal(90, enemy.health);
        Assert.Equal(GlobalSettings.settings.hitPauseTime[(int)HITWEIGHT.Medium], enemy.view.hitPauseAmount);
        Assert.True(enemy.view.hitPauseAmount > 0);
        Assert.False(enemy.stunned);
    }

    [Fact]
    public void EnemyMadeIntangibleWithNoTimeStaysIntangible()
    {
        var enemy = LevelEnemy(Character.CHARACTERWEIGHT.Medium);
        var body = enemy.GetComponent<Collider>();

        enemy.MakeIntangible();
        for (int i = 0; i < 500; i++) Character.CallPhysicsUpdate(enemy);

        Assert.NotEqual(global::Enemy.LAYER, body.gameObject.layer);
    }

    [Fact]
    public void PhantomHitAsksForTheSmallestEnemyShake()
    {
        InLevel.Boot();
        var target = new GameObject("Target").AddComponent<Entity>();

        Assert.Equal(0.5f, Enemy.GetDamageShakeAmount(new HitEvent(target, null, 1, Vector3.zero, Vector3.zero, HITWEIGHT.Phantom)));
    }

    [Fact]
    public void ShockAndMediumHitsCarryNoRelativeWeight()
    {
        Assert.Equal(0, HitEvent.GetRelativeHitWeight(HITWEIGHT.Shock));
        Assert.Equal(0, HitEvent.GetRelativeHitWeight(HITWEIGHT.Medium));
    }
}

// What a level scene holds around the objects a test builds.
static class InLevel
{
    // The boot scene's objects (GameManager with the save file, GUIManager with the HUD), started.
    public static void Boot()
    {
        Program.Boot();
        EngineLoop.Frames(5, 0.02f);
    }

    // The level's camera rig, looking after a spot where the player stands. Its per-frame tracking follows the Player,
    // which these tests don't build, so a test runs no frames once the rig is made.
    public static CameraController CameraRig()
    {
        var rig = new GameObject("CameraRig");
        var cam = new GameObject("Main Camera");
        cam.transform.SetParent(rig.transform, false);
        cam.AddComponent<Camera>();
        cam.AddComponent<CinemachineBrain>();
        cam.AddComponent<CameraShaker>();
        var controller = rig.AddComponent<CameraController>();
        controller.settings = ScriptableObject.CreateInstance<CameraSettings>();
        controller.settings.proximityShakeFalloff = AnimationCurve.Linear(0, 1, 30, 0);
        controller.targetOverride = new GameObject("PlayerSpot").transform;
        return controller;
    }

    // The GUIManager prefab's tutorial pop-up: a window with its title, body, picture and hold-to-close fill.
    public static TutorialPopup TutorialPopupPrefab()
    {
        var go = new GameObject("TutorialPopup");
        go.SetActive(false);
        go.AddComponent<Canvas>();
        var popup = go.AddComponent<TutorialPopup>();
        popup.title = Label(go, "Title");
        popup.body = Label(go, "Body");
        popup.type = Label(go, "Type");
        popup.panel = Part(go, "Panel");
        Serialized(popup, "image", Part(go, "Image").AddComponent<Image>());
        Serialized(popup, "buttonFill", Part(go, "ButtonFill").AddComponent<Image>());
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        return popup;
    }

    public static LocalizedText Label(GameObject parent, string name)
    {
        var go = Part(parent, name);
        go.AddComponent<TextMeshProUGUI>();
        return go.AddComponent<LocalizedText>();
    }

    public static GameObject Part(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // A private field the prefab's saved data sets.
    static void Serialized(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
