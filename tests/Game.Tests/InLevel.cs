using System.Reflection;
using CameraShake;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

// What a level scene holds around the objects a test builds.
static class InLevel
{
    // The boot scene's objects (GameManager with the save file, GUIManager with the HUD), started.
    public static void Boot()
    {
        Program.Boot();
        EngineLoop.Frames(5, 0.02f);
    }

    // The level's camera rig, looking after a spot where the player stands. Its per-frame tracking follows the Player:
    // a test runs frames with it only once PlayerRig has built the rest of its parts and the player.
    public static CameraController CameraRig()
    {
        var rig = new GameObject("CameraRig");
        var cam = new GameObject("Main Camera");
        cam.transform.SetParent(rig.transform, false);
        cam.AddComponent<Camera>();
        cam.AddComponent<CinemachineBrain>();
        cam.AddComponent<CameraShaker>();
        cam.AddComponent<PostProcessLayer>();
        var controller = rig.AddComponent<CameraController>();
        controller.settings = ScriptableObject.CreateInstance<CameraSettings>();
        controller.settings.proximityShakeFalloff = AnimationCurve.Linear(0, 1, 30, 0);
        controller.targetOverride = new GameObject("PlayerSpot").transform;
        return controller;
    }

    // An enemy of the level, as its prefab holds it: a body with a collider, a hurtbox, a view with the animator and a mesh.
    public static Enemy Enemy(Character.CHARACTERWEIGHT weight)
    {
        var go = new GameObject("Enemy");
        go.SetActive(false);
        go.layer = global::Enemy.LAYER;
        go.AddComponent<Rigidbody>();
        go.AddComponent<CapsuleCollider>();
        Part(go, "Hurtbox").AddComponent<SphereCollider>().gameObject.AddComponent<Hurtbox>();
        var view = Part(go, "View");
        view.AddComponent<Animator>();
        view.AddComponent<EnemyView>();
        Part(view, "Body").AddComponent<MeshRenderer>();
        var enemy = go.AddComponent<Enemy>();
        enemy.stats = ScriptableObject.CreateInstance<EnemyStats>();
        enemy.stats.startingHealth = 100;
        enemy.stats.weight = weight;
        go.SetActive(true);
        return enemy;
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
    public static void Serialized(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
