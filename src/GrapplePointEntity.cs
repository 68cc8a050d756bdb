/*
 * Spear-grapple target that is listed in a static registry while enabled. It supplies launch
 * speed, swing curve and vertical targeting range, each from a per-point override when its flag is
 * set or otherwise from the player's stats. When canFly is set, Fly reels the point and the
 * player's spear to initialFlyPos. The point then drops back to droppedFlyPos with a bounce, and
 * it cannot be speared while flying or resetting. SetLinePoint is an inspector button that places
 * the line transform under the ceiling above.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class GrapplePointEntity : Entity
{
    /// <summary>
    /// Shared by all scenes; it holds only points that are currently enabled.
    /// </summary>
    public static List<GrapplePointEntity> AllGrapplePoints = new List<GrapplePointEntity>();

    [BoxGroup("Grapple Point")]
    public Transform pointToLaunchTo;

    [BoxGroup("Grapple Point")]
    public bool overrideLaunchSpeed = false;
    [BoxGroup("Grapple Point")]
    [ShowIf("overrideLaunchSpeed")]
    public float launchSpeedOverride;

    [BoxGroup("Grapple Point")]
    public bool overrideSwingCurve = false;
    [BoxGroup("Grapple Point")]
    [ShowIf("overrideLaunchSpeed")]
    public AnimationCurve swingCurveOverride;

    [BoxGroup("Grapple Point")]
    public bool overrideMaxVerticalTargetingDistance = false;
    [BoxGroup("Grapple Point")]
    [ShowIf("overrideLaunchSpeed")]
    public float maxVerticalTargetingDistanceOverride;

    /// <summary>
    /// Guards the parent lookup so it runs only once. If the parent was not climbable then, the
    /// result stays null even if the parent changes later.
    /// </summary>
    bool triedAssigningGrappleableParent = false;
    GameObject _climbableParentObj;
    public override bool currentlySpearable => !_flying && !_resetting;
    /// <summary>
    /// A worked example: with a limit of 10, a player center at y 0 and the point at y 12, the gap
    /// of 12 exceeds 10, so the point is out of spear range.
    /// </summary>
    public override bool forceOutOfSpearRange => Mathf.Abs(Player.singlePlayer.GetCenter().y - transform.position.y) > maxVerticalTargetingDistance;

    public override bool NeedsUpdate => false;
    public override SpearTech.SPEARHITTYPE spearableType => SpearTech.SPEARHITTYPE.GRAPPLEPOINT;

    public GameObject climbableParentObject
    {
        get
        {
            if (_climbableParentObj == null && !triedAssigningGrappleableParent)
            {
                triedAssigningGrappleableParent = true;
                if (transform.parent && Player.CanClimbOn(transform.parent.gameObject))
                {
                    _climbableParentObj = transform.parent.gameObject;
                }
            }
            return _climbableParentObj;
        }
    }

    public float launchSpeed
    {
        get
        {
            if (overrideLaunchSpeed) return launchSpeedOverride;
            else return Player.singlePlayer.stats.grapplePointLaunchSpeed;
        }
    }

    public float maxVerticalTargetingDistance
    {
        get
        {
            if(!overrideMaxVerticalTargetingDistance)
                return Player.singlePlayer.stats.maxGrapplePointVerticalTargetingDistance;
            else
                return maxVerticalTargetingDistanceOverride;
        }
    }

    public AnimationCurve swingCurve
    {
        get
        {
            if (overrideSwingCurve) return swingCurveOverride;
            else return Player.singlePlayer.stats.grapplePointSwingCurve;
        }
    }

    public float minDescent
    {
        get { return Player.singlePlayer.stats.minGrapplePointDescent; }
    }

    [BoxGroup("Line")]
    public float lineOffset = 0f;
    [BoxGroup("Line")]
    public LayerMask lineCollisionLayers;
    [BoxGroup("Line")]
    public Transform lineTF;

    [Button]
    public void SetLinePoint()
    {
        RaycastHit hit = new RaycastHit();

        // Casts straight up for up to 1000 units against lineCollisionLayers. The line's y is set
        // to the hit point plus lineOffset, and x and z are kept.
        if (Physics.Raycast(transform.position, Vector3.up, out hit, 1000f, lineCollisionLayers.value))
        {
            lineTF.transform.position = new Vector3(lineTF.transform.position.x, hit.point.y + lineOffset, lineTF.transform.position.z);
        }
        else
        {
            // With no ceiling hit, the line top goes 1000 units above the point.
            lineTF.transform.position = new Vector3(lineTF.transform.position.x, transform.position.y + 1000f, lineTF.transform.position.z);
        }
    }

    [BoxGroup("Grapple Point")]
    public Transform initialFlyPos;
    [BoxGroup("Grapple Point")]
    public Transform droppedFlyPos;

    [BoxGroup("Fly")]
    public bool canFly = false;
    private bool _flying = false;
    private bool _resetting = false;
    [BoxGroup("Fly")]
    public Animator fishingReelAnim;
    [BoxGroup("Fly")]
    public GameObject reelSFX;

    [BoxGroup("Fly")]
    public float initFlyWaitTime = 0.5f;
    [BoxGroup("Fly")]
    public float flySpeed = 0.1f;
    public void Fly()
    {
        if (canFly)
        {
            StartCoroutine(FlyRoutine());
        }
    }

    /// <summary>
    /// When firstDrop is true, the reel phase is skipped and only the drop to droppedFlyPos runs.
    /// </summary>
    IEnumerator FlyRoutine(bool firstDrop = false)
    {
        if (!firstDrop)
        {
            _flying = true;
            if (reelSFX)
            {
                reelSFX.SetActive(true);
            }
            Player.singlePlayer.anim.SetBool("Reeling", true);
            yield return new WaitForSeconds(initFlyWaitTime);
            fishingReelAnim.Play("Activate");
            // Duration comes from the distance between the two fly positions, not from the current
            // position. Positions 5 units apart with flySpeed 0.1 give 50 s.
            float playerSpearTargetTime = Vector3.Distance(initialFlyPos.position, droppedFlyPos.position) / flySpeed;
            float time = playerSpearTargetTime;
            var tween = transform.DOMove(initialFlyPos.position, time).SetEase(Ease.Linear);
            // The player's spear is pulled to the same target over the same time, so it travels
            // with the point.
            var swingTween = Player.singlePlayer.currentSpear.transform.DOMove(initialFlyPos.position, playerSpearTargetTime).SetEase(Ease.Linear);
            yield return new WaitForSeconds(time);

            // Spearing is allowed again once the move ends, 0.1 s before the reeling animation is
            // switched off.
            _flying = false;
            yield return new WaitForSeconds(.1f);
            Player.singlePlayer.anim.SetBool("Reeling", false);

            if (reelSFX)
            {
                reelSFX.SetActive(false);
            }
        }
        // During the 0.4 s wait and the 5 s bounce back, currentlySpearable is false.
        _resetting = true;
        yield return new WaitForSeconds(0.4f);
        var tween2 = transform.DOMove(droppedFlyPos.position, 5f).SetEase(Ease.OutBounce);
        // Polls once per frame until the drop tween stops playing.
        while(tween2.IsPlaying())
        {
            yield return null;
        }
        _resetting = false;
    }

    public void FirstDrop()
    {
        StartCoroutine(FlyRoutine(true));
    }

    public bool IsFlying()
    {
        return _flying;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        AllGrapplePoints.Add(this);
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        AllGrapplePoints.Remove(this);
    }

    /// <summary>
    /// Editor spheres of radius 1 mark the fly targets: red for initialFlyPos and green for
    /// droppedFlyPos.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (initialFlyPos)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(initialFlyPos.position, 1);
        }
        if (droppedFlyPos)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(droppedFlyPos.position, 1);
        }
    }
}
