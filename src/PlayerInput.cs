using UnityEngine;

/// <summary>
/// Movement comes as two separate float axes, camera look as one Vector2; button queries come in
/// Pressed, Held and sometimes Released forms.
/// </summary>
public interface PlayerInput
{
    float GetHorizontalAxis();
    float GetVerticalAxis();
    Vector2 GetCameraAxis();
    bool FocusPressed();
    bool FocusHeld();
    bool FirePressed();
    bool FireHeld();
    bool BlockPressed();
    bool BlockHeld();
    bool DrinkPressed();
    bool AltAttackPressed();
    bool AltAttackHeld();
    bool AltAttackReleased();
    bool UmamiAttackPressed();
    bool UmamiAttackHeld();
    bool UmamiAttackReleased();
    bool ShellAbilityPressed();
    bool ShellAbilityHeld();
    bool ShellAbilityReleased();
    bool JumpPressed();
    bool JumpHeld();
    bool InteractPressed();
    bool InteractHeld();
    bool DodgePressed();
    bool DodgeHeld();
    bool DodgeReleased();
    bool InvertCameraXPressed();
    bool AnyActionPressed();
    /// <summary>
    /// IsEnabled reports the state set by EnableControls and DisableControls.
    /// </summary>
    void EnableControls();
    void DisableControls();
    bool IsEnabled();
    bool FocusSwapLeft();
    bool FocusSwapRight();
    bool SwapHammerPressed();
    bool SwapHammerHeld();
}
