/*
 * Exercises the player's actions by feeding input to the first Rewired player and stepping the
 * engine loop: walking and sprinting, jumping, dodging, attacking, blocking and parrying, wearing
 * and breaking shells, drinking eggs, dying and respawning, umami techniques and the HUD. Helpers
 * build a level shell and an enemy claw hitbox; where an animation clip's event would act, a test
 * calls that event's method itself. Every test ends by asserting the rig recorded no exceptions.
 */
using UnityEngine;
using Xunit;

// The player's jobs, each pressed through its Rewired actions on the player rig.
public class PlayerJobTests : GameTest
{
    static Rewired.Player Pad => Rewired.ReInput.players.GetPlayer(0);

    // A shell lying in the level, as its prefab holds it: a body, a view with its mesh, its stats.
    static Shell LevelShell(Vector3 position, float health)
    {
        var go = new GameObject("Shell_SodaCan");
        // Inactive until the stats are set, so the shell's start-up code finds them.
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        var view = InLevel.Part(go, "View");
        view.AddComponent<EntityView>();
        InLevel.Part(view, "Mesh").AddComponent<MeshRenderer>();
        var shell = go.AddComponent<Shell>();
        var stats = ScriptableObject.CreateInstance<ShellStats>();
        Program.Saved(stats);
        stats.startingHealth = health;
        stats.shellCollectable = Resources.Load<ShellCollectable>("Data/Inventory/InventoryDatas/Inv_Shell_SodaCan");
        // Stores the stats in the shell's private serialized SHELLSTATS field.
        InLevel.Serialized(shell, "SHELLSTATS", stats);
        go.SetActive(true);
        return shell;
    }

    // An enemy of the level with its claw's hitbox, which its attack clip switches on.
    static Hitbox EnemyClaw(float damage)
    {
        var enemy = InLevel.Enemy(Character.CHARACTERWEIGHT.Small);
        Program.Saved(enemy);
        Program.Saved(enemy.view);
        // The enemy stands 2.5 units ahead of the origin; its claw starts off.
        enemy.transform.position = new Vector3(0, 1, 2.5f);
        var claw = InLevel.Part(enemy.gameObject, "Claw");
        claw.SetActive(false);
        claw.AddComponent<SphereCollider>().radius = 1;
        var hitbox = claw.AddComponent<Hitbox>();
        Program.Fill(claw);
        InLevel.Serialized(hitbox, "damage", damage);
        return hitbox;
    }

    // The claw's swing in front of the player, for as long as its clip keeps the hitbox on.
    static void Swing(Hitbox claw)
    {
        // Puts the claw half a unit ahead of the player and keeps it on for 3 frames, 0.06 s.
        claw.transform.position = new Vector3(0, 1, 0.5f);
        claw.gameObject.SetActive(true);
        EngineLoop.Frames(3, 0.02f);
        claw.gameObject.SetActive(false);
    }

    static void Hit(Player player, float damage)
    {
        // A hit with no attacker and no direction, landing at the player's centre.
        player.RegisterHitEvent(new HitEvent(player, null, damage, Vector3.zero, player.GetCenter(), HITWEIGHT.Default));
    }

    [Fact]
    public void StickWalksTheWayTheCameraLooksAndDodgeHeldSprints()
    {
        var player = PlayerRig.Build();
        // Turning the camera for 20 frames and letting it settle for 60 leaves it over 30 degrees
        // off world forward, so walking along it proves the stick follows the camera.
        Pad.SetAxis("CameraHorizontal", 1);
        EngineLoop.Frames(20, 0.02f);
        Pad.SetAxis("CameraHorizontal", 0);
        EngineLoop.Frames(60, 0.02f);
        Vector3 start = player.transform.position;

        // A stick push of 0.05 is expected to move the player under 0.01 units in half a second.
        Pad.SetAxis("Vertical", 0.05f);
        EngineLoop.Frames(25, 0.02f);
        Assert.True(Vector3.Distance(start, player.transform.position) < 0.01f);

        Pad.SetAxis("Vertical", 1);
        EngineLoop.Frames(25, 0.02f);
        Vector3 walked = player.transform.position - start;
        Vector3 looking = Vector3.ProjectOnPlane(CameraController.instance.cam.transform.forward, Vector3.up);
        // Full stick for 25 frames (0.5 s) must cover over 2 units, more than 4 units per second.
        Assert.True(walked.magnitude > 2);
        Assert.True(Vector3.Angle(walked, looking) < 5 && Vector3.Angle(looking, Vector3.forward) > 30);
        float walking = player.rb.velocity.magnitude;

        // Dodge held for 30 frames is expected to sprint at over 1.5 times the walking speed.
        Pad.Press("Dodge");
        EngineLoop.Frames(30, 0.02f);
        Assert.True(player.sprinting);
        Assert.True(player.rb.velocity.magnitude > walking * 1.5f);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void JumpRisesAndLandsBackOnTheFloor()
    {
        var player = PlayerRig.Build();
        // A collider of the player's own on a ground layer, inside its ground detectors' spheres, which they ignore.
        var feet = InLevel.Part(player.gameObject, "Feet");
        feet.layer = 0;
        feet.transform.localPosition = new Vector3(0.2f, -0.8f, 0);
        feet.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        player.GetComponent<GroundDetector>().runIgnoreSelfMethod = player.gravityDetector.runIgnoreSelfMethod = true;
        EngineLoop.Frames(10, 0.02f);

        Pad.Tap("Jump");
        EngineLoop.Frames(20, 0.02f);
        // 0.4 s after the tap the player is above 2.5 and airborne; 2 s later it is back at y 1 to
        // two decimals.
        Assert.True(player.transform.position.y > 2.5f);
        Assert.False(player.onGround);

        EngineLoop.Frames(100, 0.02f);
        Assert.Equal(1, player.transform.position.y, 2);
        Assert.True(player.onGround);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void DodgeRollsThePlayerAndAHitInItsInvincibleFramesTakesNoHealth()
    {
        var player = PlayerRig.Build();
        EngineLoop.Frames(10, 0.02f);
        Vector3 start = player.transform.position;

        Pad.Tap("Dodge");
        EngineLoop.Frames(2, 0.02f);
        Assert.True(player.dodging);
        // The hit lands 2 frames into the dodge; after 40 frames the player has rolled over 2
        // units along z with full health.
        Hit(player, 20);
        EngineLoop.Frames(40, 0.02f);

        Assert.True(player.transform.position.z - start.z > 2);
        Assert.Equal(player.startingHealth, player.health);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void AttackWithoutTheForkIsRefused()
    {
        var player = PlayerRig.Build();
        EngineLoop.Frames(10, 0.02f);
        CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked = false;

        Pad.Tap("Attack");
        EngineLoop.Frame(0.02f);
        Assert.False(player.anim.GetBool("Attack1"));

        CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked = true;
        // Five frames pass after unlocking before the second tap is expected to set Attack1.
        EngineLoop.Frames(5, 0.02f);
        Pad.Tap("Attack");
        EngineLoop.Frame(0.02f);
        Assert.True(player.anim.GetBool("Attack1"));
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void BlockedHitGoesToTheShellAndAHitJustAfterReleaseIsParried()
    {
        var player = PlayerRig.Build();
        CrabFile.current.unlocks[SkillTreeUnlocks.Parries].unlocked = true;
        CrabFile.current.unlocks[SkillTreeUnlocks.Riposte].unlocked = true;
        // The shell lies 1.5 units behind the player with 50 health; the claw deals 20.
        var shell = LevelShell(new Vector3(0, 0.5f, -1.5f), 50);
        var claw = EnemyClaw(20);
        EngineLoop.Frames(50, 0.02f);
        player.SwapShell(shell, false);

        Pad.Press("Block");
        EngineLoop.Frames(5, 0.02f);
        Swing(claw);
        // A blocked swing is expected to leave the player's health alone and take some from the
        // shell.
        Assert.Equal(player.startingHealth, player.health);
        Assert.True(shell.health < 50);
        float shellHealth = shell.health;

        EngineLoop.Frames(30, 0.02f);
        // After 30 more held frames, a swing 2 frames after release is parried: neither the player
        // nor the shell loses health, and the next attack is expected to riposte.
        Pad.Release("Block");
        EngineLoop.Frames(2, 0.02f);
        Swing(claw);
        Assert.Equal(player.startingHealth, player.health);
        Assert.Equal(shellHealth, shell.health);

        Pad.Tap("Attack");
        EngineLoop.Frame(0.02f);
        Assert.True(player.anim.GetBool("Riposte"));
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void ShellIsWornSwappedForAnotherAndBrokenWithTheHudBarFollowing()
    {
        var player = PlayerRig.Build();
        var first = LevelShell(new Vector3(0, 0.5f, 1.5f), 50);
        var second = LevelShell(new Vector3(1.5f, 0.5f, 0), 80);
        var bar = GUIManager.instance.HUD.shellBar;
        EngineLoop.Frames(10, 0.02f);

        // Each time, the EnterShell clip's event puts the shell on.
        Pad.Tap("Interact");
        EngineLoop.Frames(5, 0.02f);
        player.view.InvokeInEntity("EquipNewShell");
        EngineLoop.Frames(60, 0.02f);
        Assert.Equal(first, player.equippedShell);
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal(50, bar.currentAmount);

        Pad.Tap("Interact");
        EngineLoop.Frames(5, 0.02f);
        player.view.InvokeInEntity("EquipNewShell");
        EngineLoop.Frames(60, 0.02f);
        Assert.Equal(second, player.equippedShell);
        // The swapped-out shell is expected to be left unparented and alive.
        Assert.Null(first.transform.parent);
        Assert.False(first.dead);
        Assert.Equal(80, bar.currentAmount);

        Pad.Press("Block");
        EngineLoop.Frames(5, 0.02f);
        // 300 damage while blocking with an 80-health shell is expected to break the shell and
        // still leave the player at full health.
        Hit(player, 300);
        EngineLoop.Frames(30, 0.02f);
        Assert.False(player.HasEquippedShell);
        // Compares with Unity's == so a destroyed shell counts as null; Assert.Null would see the
        // managed object still there.
        Assert.True(second == null);
        Assert.False(bar.gameObject.activeSelf);
        Assert.Equal(player.startingHealth, player.health);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void DrinkingAnEggHealsAndUsesItAndWithoutEggsThereIsNoDrink()
    {
        var player = PlayerRig.Build();
        EngineLoop.Frames(10, 0.02f);
        Hit(player, 60);
        EngineLoop.Frames(50, 0.02f);

        // The Drink state's behaviour and its clip's event, which drinks the egg.
        var drinking = ScriptableObject.CreateInstance<PlayerDrinkBehavior>();
        // Each pass drinks one egg by hand until none are left; with no eggs from the start the
        // loop is skipped.
        while (player.healthyEggCount > 0)
        {
            float hurt = player.health;
            int eggs = player.healthyEggCount;
            Pad.Tap("Drink");
            EngineLoop.Frame(0.02f);
            Assert.True(player.anim.GetBool("Drink"));
            // Clears the trigger so the next pass's GetBool check reflects only its own tap.
            player.anim.ResetTrigger("Drink");
            // Runs the Drink state's enter, the clip event and its exit by hand, with a default
            // state info and layer 0.
            drinking.OnStateEnter(player.anim, default, 0);
            player.view.Drink();
            drinking.OnStateExit(player.anim, default, 0);
            EngineLoop.Frames(5, 0.02f);
            // Health must rise, or already be full, and exactly one egg must be used.
            Assert.True(player.health > hurt || player.health == player.startingHealth);
            Assert.Equal(eggs - 1, player.healthyEggCount);
        }

        Pad.Tap("Drink");
        EngineLoop.Frame(0.02f);
        Assert.False(player.anim.GetBool("Drink"));
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void DeathDropsACorpseHoldingTheClipsAndThePlayerRespawns()
    {
        var player = PlayerRig.Build();
        var corpse = new GameObject("PlayerCorpse");
        corpse.SetActive(false);
        corpse.AddComponent<SphereCollider>();
        var corpseView = InLevel.Part(corpse, "View");
        corpseView.AddComponent<EntityView>();
        InLevel.Part(corpseView, "Mesh").AddComponent<MeshRenderer>();
        corpse.AddComponent<PlayerCorpse>();
        EngineLoop.MakePrefab(corpse);
        corpse.SetActive(true);
        GlobalSettings.settings.playerCorpse = corpse.GetComponent<PlayerCorpse>();
        var wallet = CrabFile.current.inventoryData.wallet;
        wallet.clips = 120;
        EngineLoop.Frames(10, 0.02f);

        // 500 damage kills; 450 more frames (9 s) give the respawn time to replace the player.
        Hit(player, 500);
        EngineLoop.Frames(10, 0.02f);
        Assert.True(player.dead);
        EngineLoop.Frames(450, 0.02f);

        // Unity's == reports the destroyed old player as null, while Player.singlePlayer is the
        // new one at full health.
        Assert.True(player == null);
        Assert.False(Player.singlePlayer.dead);
        Assert.Equal(Player.singlePlayer.startingHealth, Player.singlePlayer.health);
        // The corpse is expected to take all 120 clips and leave the wallet at 0.
        Assert.Equal(120, PlayerCorpse.currentCorpse.breadClips);
        Assert.Equal(0, wallet.clips);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void UmamiTechniqueFiresAndSpendsItsCostAndIsRefusedWithTooLittle()
    {
        var player = PlayerRig.Build();
        var bubble = Resources.Load<AdaptationCollectable>("Data/Inventory/InventoryDatas/Item_Tech_BubbleBullet");
        CrabFile.current.inventoryData.AdjustAmount(bubble, 1);
        EngineLoop.Frames(10, 0.02f);
        player.AssignUmamiAttackToSlot(bubble, 0);
        int cost = bubble.GetAttackData.umamiCost;

        // One umami short of the cost, the tap is expected not to set BubbleBullet.
        player.umami = cost - 1;
        Pad.Tap("UmamiAttack");
        EngineLoop.Frame(0.02f);
        Assert.False(player.anim.GetBool("BubbleBullet"));

        // 30 frames pass before the tap with 100 umami, which is expected to fire and then spend
        // exactly the cost.
        player.umami = 100;
        EngineLoop.Frames(30, 0.02f);
        Pad.Tap("UmamiAttack");
        EngineLoop.Frame(0.02f);
        Assert.True(player.anim.GetBool("BubbleBullet"));
        // The BubbleBullet clip's event spends the technique's umami.
        player.view.SpendAttackUmami();
        Assert.Equal(100 - cost, player.umami);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void HudFollowsHealthUmamiAndClips()
    {
        var player = PlayerRig.Build();
        var hud = GUIManager.instance.HUD;
        EngineLoop.Frames(10, 0.02f);

        // Losing 30 health and 40 umami from a full 100 is expected to show 60 on the umami bar
        // after 10 frames.
        Hit(player, 30);
        player.SpendUmami(40);
        EngineLoop.Frames(10, 0.02f);
        Assert.Equal(player.startingHealth - 30, hud.healthBar.currentAmount);
        Assert.Equal(60, hud.umamiBar.currentAmount);

        // Gaining 15 brings umami to 75 of 100; 150 frames (3 s) pass before the clips text is
        // expected to read the 50 added.
        player.GainUmami(15);
        CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.Clips, 50);
        EngineLoop.Frames(150, 0.02f);
        Assert.Equal(75, hud.umamiBar.currentAmount);
        Assert.Equal(100, hud.umamiBar.maxAmount);
        Assert.Equal("50", hud.clipsText.text);
        Assert.Empty(PlayerRig.exceptions);
    }
}
