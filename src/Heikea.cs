/*
 * A boss crab whose intro cutscene runs the first time TriggerTeltavex fires. The intro faces the
 * target, shakes the camera, raises the aggro event, schedules the health bar, hands the camera to
 * teltavexCutsceneCamera and switches its brain off. EndCutscene undoes this and is reached in one
 * of three ways: a timer, the editor shortcut's Invoke, or a player skip. The skip arrives through
 * OnCutsceneSkipped, which is subscribed in OnEnable and removed in OnDisable. showingCutscene
 * keeps a later timer from ending the cutscene a second time after a skip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using FMODUnity;
using NaughtyAttributes;

public class Heikea : Crab
{
    public Transform teltavexCutsceneCamera;

    public WaitState cutsceneState;

    bool showingCutscene;
    bool bossAggroed;

    public float endCutsceneTime = 11;

    public MeshRenderer chopstickMesh;
    public GameObject chopstickObject;

    public override bool canBeFocused
    {
        // The boss can't be targeted until its intro has started.
        get { return base.canBeFocused && bossAggroed; }
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        GameManager.events.OnCutsceneSkipped += TrySkipCutscene;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameManager.events.OnCutsceneSkipped -= TrySkipCutscene;
    }

    protected override void TriggerTeltavex()
    {

        // bossAggroed guards the whole intro so it plays only once, even if teltavex triggers again.
        if (!bossAggroed)
        {
            SetLook(Util.ZeroY(vectorToTeltavexTarget));
            CameraController.instance.Earthquake(4, 3f);
            GameManager.events.TriggerEnemyAggroed(this);
            view.anim.SetTrigger("Teltavex");
            // Unity's Invoke calls SpawnHealthBar on bossScript by name after 5 seconds.
            bossScript.Invoke("SpawnHealthBar", 5);
            bossAggroed = true;
            showingCutscene = true;
            // Editor-only shortcut: the cutscene ends after 2 s, and collapsing the wait range to
            // (3,3) makes cutsceneState wait exactly 3 s.
            if (bossScript && bossScript.skipCutscene && Application.isEditor)
            {
                hasBrain = false;
                Player.singlePlayer.SetFocus(this);
                CameraController.instance.StartCutscene(teltavexCutsceneCamera, 0.5f, false, Ease.OutCubic, true);
                DialogueManager.instance.TrackFakeCutscene();
                cutsceneState.waitTimeRange = new Vector2(3, 3);
                Invoke("EndCutscene", 2);
            }
            else
            {
                hasBrain = false;
                Player.singlePlayer.SetFocus(this);
                CameraController.instance.StartCutscene(teltavexCutsceneCamera, 0.5f, false, Ease.OutCubic, true);
                DialogueManager.instance.TrackFakeCutscene();
                // Normal path: the cutscene ends after endCutsceneTime, which defaults to 11 s.
                StartCoroutine(EndCutsceneAfter(endCutsceneTime));
            }
        }
    }

    IEnumerator EndCutsceneAfter(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // If the player has already skipped, showingCutscene is false and this timer does nothing.
        if (showingCutscene)
        {
            EndCutscene();
        }
    }

    void TrySkipCutscene()
    {
        if (showingCutscene)
        {
            // SkipCutscene is passed as the callback of a black-fade load. When no cutscene is
            // showing, a skip request is ignored.
            GUIManager.instance.Load (GUIManager.instance.blackFadeLoader, SkipCutscene, false);
        }
    }

    void SkipCutscene()
    {
        view.anim.SetTrigger("SkipCutscene");
        EndCutscene();
        if (currentAIState)
        {
            // The current AI state is exited after EndCutscene has given the brain back.
            currentAIState.ExitState();
        }
    }

    void EndCutscene()
    {
        Player.singlePlayer.SetFocus(null);
        CameraController.instance.StopCutscene(0.5f, Ease.OutCubic, true, true);
        // Releases the body to physics as the brain comes back on.
        rb.isKinematic = false;
        hasBrain = true;
        showingCutscene = false;
    }

    public void DiscardChopsticks()
    {
        // Hides the held mesh and frees the separate chopstick object. The object is unparented so
        // it moves on its own, then pushed backward by a 5-unit impulse and spun by a 6-unit
        // torque about up+right.
        chopstickMesh.enabled = false;
        chopstickObject.SetActive(true);
        chopstickObject.transform.SetParent(null);
        chopstickObject.GetComponent<Rigidbody>().AddForce(-transform.forward * 5f, ForceMode.Impulse);
        chopstickObject.GetComponent<Rigidbody>().AddTorque((transform.up + transform.right) * 6, ForceMode.Impulse);
    }

    public void SplitChopsticks()
    {
        view.anim.SetFloat("TwoHand", 1);
    }

    public override void Die(HitEvent killEvent)
    {
        base.Die(killEvent);
    }
}
