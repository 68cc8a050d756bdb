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
        // The boot prefabs' parts: the HUD's bars and prompts, the fishing UI, the tutorial pop-ups.
        Fill(GUIManager.instance.HUD.gameObject);
        GUIManager.instance.HUD.enemyHealthBarPrefab = Prefab<EnemyHealthBar>("EnemyHealthBar");
        GlobalSettings.settings.interactableIndicator = Prefab<Indicator>("InteractableIndicator").GetComponent<Indicator>();
        Fill(GUIManager.instance.gameObject);
        GUIManager.instance.tutorialPopup = GUIManager.instance.tutorialPopupMini = InLevel.TutorialPopupPrefab();
        // One umami bar a hundred, as each whorl husk adds a hundred.
        GUIManager.instance.HUD.umamiBar.amountPerBar = 100;
        // As StartScreen.Load does before a level: the HUD, hidden in the boot scene, shows.
        GUIManager.instance.EnableHUD(true);

        // The level: the particle pool, the camera rig with its virtual cameras (the default one behind the player's aim)
        // and post-processing, a floor.
        var particles = new GameObject("ParticleManager");
        particles.SetActive(false);
        var pool = particles.AddComponent<ParticleManager>();
        Fill(particles);
        foreach (var field in typeof(ParticleManager).GetFields())
            if (field.GetValue(pool) is GameObject prefab) EngineLoop.MakePrefab(prefab);
        pool.explodeShellBreak.AddComponent<Explosion>();
        InLevel.Part(pool.explodeShellBreak, "Hitbox").AddComponent<SphereCollider>().gameObject.AddComponent<Hitbox>();
        pool.statusPopup = Prefab<StatusPopup>("StatusPopup").GetComponent<StatusPopup>();
        particles.SetActive(true);
        var rig = InLevel.CameraRig();
        Fill(rig.gameObject);
        rig.settings = Asset<CameraSettings>();
        CameraController.DefaultCamera.Follow = CameraController.Transforms.FollowControlledHeading;
        CameraController.DefaultCamera.gameObject.AddComponent<Cinemachine.Cinemachine3rdPersonFollow>();
        rig.globalPostProcessing.sharedProfile = ScriptableObject.CreateInstance<PostProcessProfile>();
        rig.globalPostProcessing.sharedProfile.settings.Add(ScriptableObject.CreateInstance<DepthOfField>());
        var effects = rig.optionalPostProcessing.sharedProfile = ScriptableObject.CreateInstance<PostProcessProfile>();
        effects.settings.Add(ScriptableObject.CreateInstance<SCPE.Sunshafts>());
        effects.settings.Add(ScriptableObject.CreateInstance<Bloom>());
        effects.settings.Add(ScriptableObject.CreateInstance<AmbientOcclusion>());
        var floor = new GameObject("Floor");
        floor.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
        floor.transform.position = new Vector3(0, -0.5f, 0);

        // The player: body, ground and gravity detectors at its feet, hurtbox, climb trigger, grab reach, the view with its
        // animator, mesh, stair detector, the fork's hitbox and the ragdoll, the tech holder; all on the player's layer.
        var go = new GameObject("Player");
        go.SetActive(false);
        go.layer = Player.LAYER;
        go.AddComponent<Rigidbody>();
        var body = go.AddComponent<CapsuleCollider>();
        var ground = go.AddComponent<GroundDetector>();
        var gravity = InLevel.Part(go, "GravityDetector").AddComponent<GroundDetector>();
        gravity.isMainGroundDetector = false;
        ground.offset = gravity.offset = Vector3.down;
        ground.radius = gravity.radius = 0.25f;
        InLevel.Part(go, "Hurtbox").AddComponent<SphereCollider>().gameObject.AddComponent<Hurtbox>();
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
        var reach = player.grabRadius.gameObject.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.radius = 2;
        Fill(view);
        player.spearTether.sharedMaterial = new Material((Material)null);
        player.spearTether.enabled = false;
        playerView.costumehelper.defaultPoncho.AddComponent<MeshRenderer>();
        var ragdoll = InLevel.Part(view, "Ragdoll");
        ragdoll.SetActive(false);
        playerView.ragdoll = ragdoll.AddComponent<Ragdoll>();
        playerView.ragdoll.center = InLevel.Part(ragdoll, "Center").transform;
        playerView.ragdoll.shell = InLevel.Part(ragdoll, "Shell").transform;
        InLevel.Part(ragdoll, "Body").AddComponent<SkinnedMeshRenderer>();
        playerView.fork.isKinematic = true;
        playerView.fork.gameObject.AddComponent<CapsuleCollider>().enabled = false;
        playerView.forkMeshes = new Mesh[6];
        playerView.forkMats = new Material[6];
        var tech = InLevel.Part(go, "TechHolder").AddComponent<TechHolder>();
        Fill(tech.gameObject);
        foreach (var part in go.GetComponentsInChildren<Transform>(true)) part.gameObject.layer = Player.LAYER;

        // The prefab, which the GameManager prefab holds to respawn the player where a debug build first placed it (the
        // level has no level managers), placed on the floor.
        EngineLoop.MakePrefab(go);
        go.SetActive(true);
        InLevel.Serialized(GameManager.instance, "playerPrefab", go);
        InLevel.Serialized(GameManager.instance, "debug_RespawnPosition", new Vector3(0, 1, 0));
        var placed = UnityEngine.Object.Instantiate(go, new Vector3(0, 1, 0), Quaternion.identity);
        attackHitbox = placed.transform.Find("View/ForkHitbox").GetComponent<Hitbox>();
        return placed.GetComponent<Player>();
    }

    // The player's tuning: walking, sprinting, jumping, dodging, parrying, aiming, idling, umami and the spear with its
    // prefab.
    static PlayerStats Stats()
    {
        var s = Asset<PlayerStats>();
        s.walkAccelerationRate = 60;
        s.walkAccelerationRateAir = 20;
        s.sprintAccelerationRate = 100;
        s.controllerSensitivity = 100;
        s.idleTimerLimit = 60;
        s.startingUmami = 100;
        s.jumpForce = 8;
        s.initDodgeSpeedFast = 20;
        s.dodgeInputLockTimeFast = 0.4f;
        s.dodgeInvincibilityFramesLight = 12;
        s.umamiRegenOnHit = 10;
        s.parryWindow = 0.3f;
        s.parryInvincibility = 0.2f;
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
