/*
 * Plays an enemy cutscene: it fires an optional animation trigger, turns off the enemy's brain,
 * may move the player's focus to the enemy, and hands the camera to cutsceneCamera. After a random
 * wait within waitTimeRange, it restores everything and exits. OnBreak repeats the restore steps,
 * so they run again on a normal exit and also when the state is interrupted. The focus held on
 * entry is stored so that KeepCurrentFocus can return to it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

using NaughtyAttributes;

public class CutsceneState : EnemyState
{
    public enum FocusOnExitMode
    {
        BreakFocus,
        KeepCurrentFocus,
        
    }
    public Vector2 waitTimeRange;
    public string anim;
    public Transform cutsceneCamera;
    public bool focusOnEnemy;
    [Tooltip("What should we set the player focus target to when state exits?")]
    public FocusOnExitMode focusOnExit;

    Enemy _originalFocusTarget;

    protected override IEnumerator UpdateStateRoutine()
    {
        if(!anim.Equals(""))
            enemy.view.anim.SetTrigger(anim);
        enemy.hasBrain = false;
        _originalFocusTarget = Player.singlePlayer.focusedEnemy;
        if (focusOnEnemy)
            Player.singlePlayer.SetFocus(enemy);
        CameraController.instance.StartCutscene(cutsceneCamera);
        float wait = Random.Range(waitTimeRange.x, waitTimeRange.y);
        yield return new WaitForSeconds(wait);
        Player.singlePlayer.SetFocus(PickFocusTarget());
        CameraController.instance.StopCutscene();
        enemy.rb.isKinematic = false;
        enemy.hasBrain = true;
        ExitState();
    }

    protected override void OnBreak()
    {
        Player.singlePlayer.SetFocus(PickFocusTarget());
        CameraController.instance.StopCutscene();
        enemy.rb.isKinematic = false;
        enemy.hasBrain = true;
    }

    /// <summary>
    /// BreakFocus clears focus, KeepCurrentFocus restores the focus captured on entry, and any
    /// other value logs a warning and clears focus.
    /// </summary>
    Enemy PickFocusTarget()
    {
        switch (focusOnExit)
        {
            case FocusOnExitMode.BreakFocus:
                return null;
            case FocusOnExitMode.KeepCurrentFocus:
                return _originalFocusTarget;
            default:
                PelbeLia.Teltavex.LogWarning(LoggerType.Cutscenes,
                    $"{name} has no handling for {focusOnExit}",
                    this);
                return null;
        }
    }
}
