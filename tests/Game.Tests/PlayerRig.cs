using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

// The player prefab as the Player_Main scene holds it, standing on a floor of the level in front of the camera rig, with
// the parts of the boot prefabs and the level that it touches. Its save has the fork and the spear's string.
static class PlayerRig
{
    // What the frames threw since the player was built.
    public static readonly List<string> exceptions = new List<string>();

    // The fork's hitbox of the basic attack, under the view in front of the player: the attack's clip switches it on.
    public static Hitbox attackHitbox;

    static void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception) exceptions.Add(condition + "\n" + stackTrace);
    }

    // Starts collecting what the frames throw.
    public static void Watch()
    {
        exceptions.Clear();
        Application.logMessageReceived -= OnLog;
        Application.logMessageReceived += OnLog;
    }

    public static Player Build()
    {
        Watch();
        InLevel.Boot();
        CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked = true;
        CrabFile.current.unlocks[SkillWorldUnlocks.String].unlocked = true;
        return PlayerMain();
    }

    // What the Player_Main scene holds beside the boot prefabs: the level's parts the player touches and the player.
    public static Player PlayerMain()
    {
        // The boot prefabs' parts: the HUD's bars and prompts, the fishing UI.
        Fill(GUIManager.instance.HUD.gameObject);
        GUIManager.instance.HUD.enemyHealthBarPrefab = Prefab<EnemyHealthBar>("EnemyHealthBar");
        Fill(GUIManager.instance.gameObject);

        // The level: the particle pool, the camera rig with its virtual cameras and post-processing, a floor.
        var particles = new GameObject("ParticleManager");
        particles.SetActive(false);
        var pool = particles.AddComponent<ParticleManager>();
        Fill(particles);
        foreach (var field in typeof(ParticleManager).GetFields())
            if (field.GetValue(pool) is GameObject prefab) EngineLoop.MakePrefab(prefab);
        pool.explodeShellBreak.AddComponent<Explosion>();
        particles.SetActive(true);
        var rig = InLevel.CameraRig();
        Fill(rig.gameObject);
        rig.settings = Asset<CameraSettings>();
        rig.globalPostProcessing.sharedProfile = ScriptableObject.CreateInstance<PostProcessProfile>();
        rig.globalPostProcessing.sharedProfile.settings.Add(ScriptableObject.CreateInstance<DepthOfField>());
        var effects = rig.optionalPostProcessing.sharedProfile = ScriptableObject.CreateInstance<PostProcessProfile>();
        effects.settings.Add(ScriptableObject.CreateInstance<SCPE.Sunshafts>());
        effects.settings.Add(ScriptableObject.CreateInstance<Bloom>());
        effects.settings.Add(ScriptableObject.CreateInstance<AmbientOcclusion>());
        var floor = new GameObject("Floor");
        floor.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
        floor.transform.position = new Vector3(0, -0.5f, 0);

        // The player: body, ground and gravity detectors, climb trigger, the view with its animator, mesh, stair
        // detector and the fork's hitbox.
        var go = new GameObject("Player");
        go.SetActive(false);
        go.layer = Player.LAYER;
        go.AddComponent<Rigidbody>();
        var body = go.AddComponent<CapsuleCollider>();
        go.AddComponent<GroundDetector>();
        var gravity = InLevel.Part(go, "GravityDetector").AddComponent<GroundDetector>();
        gravity.isMainGroundDetector = false;
        var climb = InLevel.Part(go, "ClimbDetector");
        var climbTrigger = climb.AddComponent<SphereCollider>();
        climbTrigger.isTrigger = true;
        climb.AddComponent<ClimbDetector>();

        var view = InLevel.Part(go, "View");
        view.AddComponent<Animator>();
        var playerView = view.AddComponent<PlayerView>();
        InLevel.Part(view, "Body").AddComponent<SkinnedMeshRenderer>();
        InLevel.Part(view, "StairDetector").AddComponent<StairDetector>();
        var fork = InLevel.Part(view, "ForkHitbox");
        fork.SetActive(false);
        fork.transform.localPosition = new Vector3(0, 0, 1.5f);
        fork.AddComponent<SphereCollider>().radius = 1;
        attackHitbox = fork.AddComponent<Hitbox>();
        Fill(fork);
        InLevel.Serialized(attackHitbox, "damage", 10f);

        var player = go.AddComponent<Player>();
        player.stats = player.defaultStats = Stats();
        player.bodyCollider = body;
        player.climbCollider = climbTrigger;
        player.gravityDetector = gravity;
        Fill(go);
        Fill(view);
        player.spearTether.sharedMaterial = new Material((Material)null);
        player.spearTether.enabled = false;
        playerView.costumehelper.defaultPoncho.AddComponent<MeshRenderer>();
        playerView.forkMeshes = new Mesh[4];
        playerView.forkMats = new Material[4];
        go.transform.position = new Vector3(0, 1, 0);
        go.SetActive(true);
        return player;
    }

    // The player's tuning: walking, aiming, idling, umami and the spear with its prefab.
    static PlayerStats Stats()
    {
        var s = Asset<PlayerStats>();
        s.walkAccelerationRate = 60;
        s.walkAccelerationRateAir = 20;
        s.controllerSensitivity = 100;
        s.idleTimerLimit = 60;
        s.startingUmami = 100;
        s.umamiRegenOnHit = 10;
        s.throwChargeTime = 0.1f;
        s.spearHitMask = 1;
        s.spearTargetingRadius = 30;
        s.maxGrapplePointVerticalTargetingDistance = 10;
        s.grappleTravelCurve = AnimationCurve.Linear(0, 0, 1, 1);
        var spear = new GameObject("Spear");
        spear.SetActive(false);
        s.spear = spear.AddComponent<PlayerSpear>();
        spear.AddComponent<CapsuleCollider>();
        Fill(spear);
        s.spear.coll = spear.GetComponent<Collider>();
        s.spear.rotator = InLevel.Part(spear, "Rotator").AddComponent<Rotate>();
        EngineLoop.MakePrefab(spear);
        spear.SetActive(true);
        return s;
    }

    // A data asset as the editor makes it.
    static T Asset<T>() where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        Program.Saved(asset);
        return asset;
    }

    // A UI prefab holding T, filled as its saved data would be.
    static GameObject Prefab<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        go.AddComponent<T>();
        Fill(go);
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        return go;
    }

    // The game's own parts that the prefabs hold as children of the scripts that point to them.
    static readonly Type[] parts =
    {
        typeof(UIBar), typeof(MultiUIBar), typeof(Notification), typeof(FishingUI), typeof(CostumeHelper), typeof(LocalizedText),
        typeof(GrabRadius), typeof(TechHolder), typeof(EyeTracker), typeof(Hitbox), typeof(ContextPrompt),
    };

    // The concrete part that a prefab holds where a script's field names an abstract type.
    static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
    {
        { typeof(Cinemachine.CinemachineVirtualCameraBase), typeof(Cinemachine.CinemachineVirtualCamera) },
    };

    // What the prefab's saved data gives its scripts: the engine parts as the host's boot fills them, and the game's
    // own parts above as children holding them, filled the same way.
    static void Fill(GameObject go)
    {
        Program.Fill(go);
        foreach (var script in go.GetComponents<MonoBehaviour>())
        {
            for (var type = script.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!concrete.TryGetValue(field.FieldType, out Type partType)) partType = field.FieldType;
                    if (Array.IndexOf(parts, field.FieldType) < 0 && partType == field.FieldType || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                        || (UnityEngine.Object)field.GetValue(script) != null) continue;
                    var child = new GameObject(field.Name);
                    child.SetActive(false);
                    child.transform.SetParent(go.transform, false);
                    child.AddComponent<RectTransform>();
                    if (typeof(StaticHitbox).IsAssignableFrom(partType)) child.AddComponent<SphereCollider>();
                    field.SetValue(script, child.AddComponent(partType));
                    Fill(child);
                    child.SetActive(true);
                }
            }
        }
    }
}
