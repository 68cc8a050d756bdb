/*
 * Builds the player with PlayerRig and drives it through Rewired player 0's gamepad input and
 * simulated 0.02 s frames. The tests check movement locking, hit reactions, fork attacks and spear
 * grappling. Two steps that animation would trigger, the attack state's entry and the throw event,
 * are invoked directly. Each test ends by asserting that no frame threw, using the exceptions
 * PlayerRig collects.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    static Rewired.Player Pad => Rewired.ReInput.players.GetPlayer(0);

    [Fact]
    public void LockedMovementKeepsThePlayerInPlaceWhileTheCameraStillTurns()
    {
        var player = PlayerRig.Build();
        EngineLoop.Frames(10, 0.02f);

        player.LockMovement();
        // Vertical stays pressed throughout: while locked, 25 frames leave the player within 0.01
        // of its start as the camera aim turns; once unlocked, the same input carries it more than
        // 1 unit along z.
        Pad.Press("Vertical");
        Pad.Press("CameraHorizontal");
        float aim = player.aimAngleX;
        Vector3 start = player.transform.position;
        EngineLoop.Frames(25, 0.02f);

        Assert.True(Vector3.Distance(start, player.transform.position) < 0.01f);
        Assert.NotEqual(aim, player.aimAngleX);

        player.LockMovement(false);
        EngineLoop.Frames(25, 0.02f);

        Assert.True(player.transform.position.z - start.z > 1f);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void ShockHitTakesHealthWithoutTheHurtFlashThatADefaultHitShows()
    {
        var player = PlayerRig.Build();
        EngineLoop.Frames(10, 0.02f);
        var hurtBorder = GUIManager.instance.hurtBorder;

        player.RegisterHitEvent(new HitEvent(player, null, 10, Vector3.zero, player.GetCenter(), HITWEIGHT.Shock));
        EngineLoop.Frames(10, 0.02f);

        Assert.Equal(player.startingHealth - 10, player.health);
        Assert.False(hurtBorder.GetBool("Hurt"));

        // The shock's invincibility frames run out.
        EngineLoop.Frames(20, 0.02f);

        // Once the shock's invincibility frames are over, a Default-weight hit removes another 10
        // and sets Hurt.
        player.RegisterHitEvent(new HitEvent(player, null, 10, Vector3.zero, player.GetCenter(), HITWEIGHT.Default));
        EngineLoop.Frames(10, 0.02f);

        Assert.Equal(player.startingHealth - 20, player.health);
        Assert.True(hurtBorder.GetBool("Hurt"));
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void ForkHitOnAnEnemyGainsUmami()
    {
        var player = PlayerRig.Build();
        var enemy = InLevel.Enemy(Character.CHARACTERWEIGHT.Small);
        // At z 2 the enemy lies within the fork hitbox, which is centred 1.5 ahead of the view
        // with radius 1.
        enemy.transform.position = new Vector3(0, 1, 2);
        EngineLoop.Frames(10, 0.02f);
        player.umami = 50;

        Pad.Tap("Attack");
        EngineLoop.Frame(0.02f);
        Assert.True(player.anim.GetBool("Attack1"));

        // The Attack1 state that the trigger leads to: its behaviour enters, and its clip switches the fork's hitbox on.
        ScriptableObject.CreateInstance<PlayerAttackBehavior>().OnStateEnter(player.anim, default, 0);
        PlayerRig.attackHitbox.gameObject.SetActive(true);
        EngineLoop.Frames(3, 0.02f);

        // The hitbox's damage of 10 leaves the enemy at 90, and the hit adds umamiRegenOnHit,
        // which is 10, to the 50 set before.
        Assert.Equal(90, enemy.health);
        Assert.Equal(50 + player.stats.umamiRegenOnHit, player.umami);
        Assert.Empty(PlayerRig.exceptions);
    }

    [Fact]
    public void SpearThrownAtAGrapplePointPullsThePlayerOntoItsWall()
    {
        var player = PlayerRig.Build();
        var wall = new GameObject("Wall");
        wall.tag = Player.climbableTag;
        wall.AddComponent<BoxCollider>().size = new Vector3(10, 10, 1);
        // The wall spans z 11.5 to 12.5; the grapple point sits at (0, 1, 11) facing the player,
        // with its collider raised one unit.
        wall.transform.position = new Vector3(0, 2, 12);
        var point = new GameObject("GrapplePoint");
        point.tag = Player.climbableTag;
        point.transform.SetParent(wall.transform, false);
        point.transform.localPosition = new Vector3(0, -1, -1);
        point.transform.forward = Vector3.back;
        var knob = point.AddComponent<SphereCollider>();
        knob.center = Vector3.up;
        knob.radius = 0.75f;
        point.AddComponent<GrapplePointEntity>();
        EngineLoop.Frames(60, 0.02f);

        // Holding Throw for 10 frames, 0.2 s, passes the 0.1 s charge time before the release
        // starts the throw.
        Pad.Press("Throw");
        EngineLoop.Frames(10, 0.02f);
        Pad.Release("Throw");
        EngineLoop.Frame(0.02f);
        Assert.True(player.anim.GetBool("Throw"));

        // The Throw clip's event, then the spear's flight and the pull along its tether.
        player.view.ThrowSpear();
        EngineLoop.Frames(60, 0.02f);

        Assert.True(player.climbing);
        Assert.False(player.grappling);
        // After the pull the player clings to the wall and is done grappling, between z 10 and the
        // wall's near face at 11.5.
        Assert.InRange(player.transform.position.z, 10f, 11.5f);
        Assert.Empty(PlayerRig.exceptions);
    }
}
