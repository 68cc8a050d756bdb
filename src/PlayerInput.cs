/*
 * Declares the full set of input queries the game reads and leaves every body to subclasses, so
 * callers depend only on this abstract type and each input backend supplies its own answers. Most
 * actions come as Pressed, Held and sometimes Released queries, and what each of these means frame
 * by frame is decided by the subclass.
 */
using UnityEngine;

public abstract class PlayerInput
{
    /// <summary>
    /// Movement is split into two float axes here, while GetMovementAxisController returns a
    /// Vector2; this class does not tie the two together.
    /// </summary>
    public abstract float GetHorizontalAxis();
    public abstract float GetVerticalAxis();
    public abstract Vector2 GetCameraAxis();
    public abstract bool FocusPressed();
    public abstract bool FocusHeld();
    public abstract bool FirePressed();
    public abstract bool FireHeld();
    public abstract bool BlockPressed();
    public abstract bool BlockHeld();
    public abstract bool DrinkPressed();
    public abstract bool AltAttackPressed();
    public abstract bool AltAttackHeld();
    public abstract bool AltAttackReleased();
    public abstract bool UmamiAttackPressed();
    public abstract bool UmamiAttackHeld();
    public abstract bool UmamiAttackReleased();
    public abstract bool ShellAbilityPressed();
    public abstract bool ShellAbilityHeld();
    public abstract bool ShellAbilityReleased();
    public abstract bool JumpPressed();
    public abstract bool JumpHeld();
    public abstract bool InteractPressed();
    public abstract bool InteractHeld();
    public abstract bool DodgePressed();
    public abstract bool DodgeHeld();
    public abstract bool DodgeReleased();
    public abstract bool InvertCameraXPressed();
    public abstract bool AnyActionPressed();
    /// <summary>
    /// EnableControls and DisableControls pair with IsEnabled; whether the other queries respect
    /// that state is up to each subclass.
    /// </summary>
    public abstract void EnableControls();
    public abstract void DisableControls();
    public abstract bool IsEnabled();
    public abstract bool FocusSwapLeft();
    public abstract bool FocusSwapRight();
    public abstract bool SwapHammerPressed();
    public abstract bool SwapHammerHeld();
    public abstract Vector2 GetMovementAxisController();
    public abstract float GetCameraHorizontalAxisController();
    public abstract float GetCameraVerticalAxisController();
    /// <summary>
    /// Inventory navigation returns an int rather than a float, so implementations report whole
    /// steps.
    /// </summary>
    public abstract int GetInventoryAxis();
    public abstract bool SprintPressed();
    public abstract bool SprintHeld();
    public abstract bool SprintReleased();
    public abstract bool FocusSwapUp();
    public abstract bool FocusSwapDown();
    public abstract bool CycleTechniquePressed();
}
