/*
 * Maps the game's PlayerInput queries onto named Rewired actions read from one Rewired.Player.
 * Button queries come in three forms: "Pressed" reads the frame the button goes down, "Held" reads
 * while it is down, and "Released" reads the frame it comes up. Most queries first check a shared
 * enabled flag, toggled by EnableControls and DisableControls, and return zero or false while it
 * is off. GetCameraAxis applies the user's inversion settings and caches its result once per
 * frame. SprintHeld takes its answer from other state, chosen by a user setting.
 */
using UnityEngine;
using Rewired;

public class PlayerInputRewired : PlayerInput
{
    private const string cameraVString = "CameraVertical";
    private const string cameraHString = "CameraHorizontal";
    private const string cameraVMouseString = "CameraVertical";
    private const string cameraHMouseString = "CameraHorizontal";
    private const string VString = "Vertical";
    private const string HString = "Horizontal";
    /// <summary>
    /// The Rewired player every query reads from, set by either constructor. The horizontal,
    /// vertical, Focus and raw camera-axis queries return zero or false when it is null.
    /// </summary>
    public Rewired.Player controller;
    /// <summary>
    /// Cached result of GetCameraAxis, valid only for the frame stored in
    /// _frameLastPolledCameraAxis.
    /// </summary>
    private Vector2 _cameraAxis;
    private int _frameLastPolledCameraAxis;
    /// <summary>
    /// Gate checked at the top of most queries; while false they report no input.
    /// </summary>
    private bool enabled = true;

    public PlayerInputRewired()
    {
        // Binds to the Rewired player at index 0.
        controller = ReInput.players.GetPlayer(0);
    }

    public PlayerInputRewired(Rewired.Player p)
    {
        this.controller = p;
    }

    public override float GetHorizontalAxis()
    {
        if (!enabled) return 0.0f;
        else if (controller != null) return controller.GetAxis(HString);
        else return 0.0f;
    }
    public override float GetVerticalAxis()
    {
        if (!enabled) return 0.0f;
        else if (controller != null) return controller.GetAxis(VString);
        else return 0.0f;
    }

    public override Vector2 GetMovementAxisController()
    {
        if (!enabled) return Vector2.zero;

        // X is the horizontal action and Y the vertical, so stick input of right-and-up gives a
        // vector such as (0.7, 0.7).
        float h = controller.GetAxis(HString), v = controller.GetAxis(VString);

        return new Vector2(h, v);
    }

    public override bool FocusPressed()
    {
        if (!enabled) return false;
        if (controller == null) return false;
        return controller.GetButtonDown("Focus");
    }

    public override bool FocusHeld()
    {
        if (!enabled) return false;
        if (controller == null) return false;
        return controller.GetButton("Focus");
    }

    public override bool AnyActionPressed()
    {
        if (!enabled) return false;
        // Short-circuits at the first true result; each callee repeats the enabled check itself.
        return (FirePressed() || InteractPressed() || JumpPressed() || AltAttackPressed());
    }

    public override void EnableControls()
    {
        enabled = true;
    }
    public override void DisableControls()
    {
        enabled = false;
    }
    public override bool IsEnabled()
    {
        return enabled;
    }

    public override bool FirePressed()
    {
        if (!enabled) return false;
        return controller.GetButtonDown("Attack");
    }

    public override bool FireHeld()
    {
        if (!enabled) return false;
        return controller.GetButton("Attack");
    }

    public override bool BlockPressed()
    {
        if (!enabled) return false;
        return controller.GetButtonDown("Block");
    }

    public override bool DrinkPressed()
    {
        if (!enabled) return false;
        return controller.GetButtonDown("Drink");
    }

    public override bool BlockHeld()
    {
        if (!enabled) return false;
        return controller.GetButton("Block");
    }

    /// <summary>
    /// Reports only the press of the inversion button; the inversion applied in GetCameraAxis comes
    /// from UserSettings instead.
    /// </summary>
    public override bool InvertCameraXPressed()
    {
        if (!enabled) return false;
        return controller.GetButtonDown("InvertX");
    }

    public override bool InteractPressed()
    {
        if (!enabled) return false;
        return controller.GetButtonDown("Interact");
    }

    public override bool InteractHeld()
    {
        if (!enabled) return false;
        return controller.GetButton("Interact");
    }

    public override bool DodgePressed()
    {
        if (!enabled) return false;
        return controller.GetButtonDown("Dodge");
    }
    public override bool DodgeHeld()
    {
        if (!enabled) return false;
        return controller.GetButton("Dodge");
    }
    /// <summary>
    /// True only on the frame Dodge is let go, which lets callers tell a tap from a hold when
    /// combined with DodgeHeld.
    /// </summary>
    public override bool DodgeReleased()
    {
        if (!enabled) return false;
        return controller.GetButtonUp("Dodge");
    }

    public override bool SprintPressed()
    {
        if (!enabled) return false;
        // SprintPressed and SprintReleased read the SprintTap action, but SprintHeld does not.
        return controller.GetButtonDown("SprintTap");
    }
    public override bool SprintHeld()
    {
        if (!enabled) return false;
        // With sprintMode 0, holding Dodge counts as holding sprint. With any other value, the
        // answer is the sprinting state on Player.singlePlayer.
        if (UserSettings.GetInt("sprintMode") == 0) return DodgeHeld();
        else return (Player.singlePlayer.sprinting);
    }
    public override bool SprintReleased()
    {
        if (!enabled) return false;
        return controller.GetButtonUp("SprintTap");
    }

    public override Vector2 GetCameraAxis()
    {
        if (!enabled) return Vector2.zero;
        // Repeat calls within one frame return the stored vector without reading Rewired or
        // applying inversion a second time.
        if (_frameLastPolledCameraAxis == Time.frameCount) return _cameraAxis;

        var x = controller.GetAxis("CameraHorizontal");
        var y = controller.GetAxis("CameraVertical");
        // Inversion flips the sign. For example, a raw x of 0.5 with invertXAxis set becomes -0.5,
        // and the y axis works the same way.
        if (UserSettings.GetBool("invertXAxis")) x = -x;
        if (UserSettings.GetBool("invertYAxis")) y = -y;
        // The frame is stamped only after a full read, so the next call in this frame takes the
        // cached path.
        _frameLastPolledCameraAxis = Time.frameCount;
        _cameraAxis = new Vector2(x, y);
        return _cameraAxis;
    }

    /// <summary>
    /// Returns the raw camera axis, with no inversion and no per-frame cache, unlike GetCameraAxis.
    /// </summary>
    public override float GetCameraHorizontalAxisController()
    {
        if (!enabled) return 0.0f;
        else if (controller != null) return controller.GetAxis("CameraHorizontal");
        else return 0.0f;
    }

    public override float GetCameraVerticalAxisController()
    {
        if (!enabled) return 0.0f;
        else if (controller != null) return controller.GetAxis("CameraVertical");
        else return 0.0f;
    }

    public override int GetInventoryAxis()
    {
        // A positive press of InventoryScroll gives 1 and a negative press gives -1. The positive
        // case is tested first, so it wins if both fire in the same frame.
        if (controller.GetButtonDown("InventoryScroll"))
        {
            return 1;
        }
        else if(controller.GetNegativeButtonDown("InventoryScroll"))
        {
            return -1;
        }
        return 0;
    }

    public override bool JumpPressed()
    {
        if (!enabled) return false;
        return controller.GetButtonDown("Jump");
    }
    public override bool JumpHeld()
    {
        if (!enabled) return false;
        return controller.GetButton("Jump");
    }

    public override bool AltAttackPressed()
    {
        if (!enabled) return false;
        return controller.GetButtonDown("Throw");
    }

    public override bool AltAttackHeld()
    {
        if (!enabled) return false;
        return controller.GetButton("Throw");
    }

    public override bool AltAttackReleased()
    {
        if (!enabled) return false;
        return controller.GetButtonUp("Throw");
    }

    public override bool UmamiAttackPressed()
    {
        if (!enabled) return false;
        return controller.GetButtonDown("UmamiAttack");
    }

    public override bool UmamiAttackHeld()
    {
        if (!enabled) return false;
        return controller.GetButton("UmamiAttack");
    }
    public override bool UmamiAttackReleased()
    {
        if (!enabled) return false;
        return controller.GetButtonUp("UmamiAttack");
    }

    public override bool ShellAbilityPressed()
    {
        if (!enabled) return false;
        return controller.GetButtonDown("ShellAbility");
    }
    public override bool ShellAbilityHeld()
    {
        if (!enabled) return false;
        return controller.GetButton("ShellAbility");
    }
    public override bool ShellAbilityReleased()
    {
        if (!enabled) return false;
        return controller.GetButtonUp("ShellAbility");
    }

    /// <summary>
    /// Each focus direction is a separate Rewired action and reports only on the frame its button
    /// goes down.
    /// </summary>
    public override bool FocusSwapLeft()
    {
        return controller.GetButtonDown("FocusScrollLeft");
    }

    public override bool FocusSwapRight()
    {
        return controller.GetButtonDown("FocusScrollRight");
    }

    public override bool FocusSwapUp()
    {
        return controller.GetButtonDown("FocusScrollUp");
    }

    public override bool FocusSwapDown()
    {
        return controller.GetButtonDown("FocusScrollDown");
    }

    /// <summary>
    /// Reports only the frame the button goes down, so holding it cycles once.
    /// </summary>
    public override bool CycleTechniquePressed()
    {
        return controller.GetButtonDown("CycleTechnique");
    }

    public override bool SwapHammerPressed()
    {
        return controller.GetButtonDown("SwapHammer");
    }
    /// <summary>
    /// Unlike SwapHammerPressed, this stays true for every frame the button is down.
    /// </summary>
    public override bool SwapHammerHeld()
    {
        return controller.GetButton("SwapHammer");
    }
}
