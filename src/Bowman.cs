/*
 * A bow-using Crab whose attacks come from animation events and only run with a teltavex target
 * set: event 0 fires one arrow, event 1 hops when the environment blocks the line to the target,
 * and event 2 fires a three-arrow spread. Aim can turn at most maxAimCorrection degrees away from
 * the spawn point's forward, and the fall-death distance can be doubled.
 */
using UnityEngine;
using NaughtyAttributes;

public class Bowman : Crab
{
    [BoxGroup("Bowman")] public ProjectileEntity arrow;
    [BoxGroup("Bowman")] public float arrowSpeed;
    [BoxGroup("Bowman")] public float arrowSpeedVolley;
    [BoxGroup("Bowman")] public Transform arrowSpawnPoint;
    [BoxGroup("Bowman")] public float maxAimCorrection;
    [BoxGroup("Bowman")] public float hopForce;
    [BoxGroup("Bowman")] public bool doubleFallDeathDistance;

    [BoxGroup("BleachedBowman")] public AnimationCurve distanceCurve;
    [BoxGroup("BleachedBowman")] public Explosion podExplosion;
    [BoxGroup("BleachedBowman")] public Transform podExplosionTF;
    [BoxGroup("BleachedBowman")] public float angularVelocity = 100f;

    public override float fallDeathDistance
    {
        get
        {
            if (doubleFallDeathDistance)
            {
                return base.fallDeathDistance * 2f;
            }
            return base.fallDeathDistance;
        }
    }

    public override void AnimationTrigger(int index)
    {
        if (!teltavexTarget)
        {
            return;
        }
        if (index == 0)
        {
            // fire an arrow
            ProjectileEntity b = Instantiate(arrow);
            b.transform.position = arrowSpawnPoint.transform.position;
            Vector3 aimDir = (teltavexTarget.GetCenter() - b.transform.position).normalized;
            // For example, with the target 30° off the spawn point's forward and maxAimCorrection
            // 10, the arrow leaves 10° toward the target.
            Vector3 dir = Vector3.RotateTowards(arrowSpawnPoint.transform.forward, aimDir, Mathf.Deg2Rad * maxAimCorrection, 0f);
            b.Launch(this, dir.normalized * arrowSpeed, teltavexTarget);
        }
        else if (index == 1)
        {
            // test line of sight
            if (Physics.Linecast(arrowSpawnPoint.transform.position, teltavexTarget.GetCenter(), GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
            {
                // jump
                rb.AddForce(Vector3.up * hopForce, ForceMode.Impulse);
            }
            else if (Physics.Linecast(GetCenter(), teltavexTarget.GetCenter(), GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
            {
                // jump
                rb.AddForce(Vector3.up * hopForce, ForceMode.Impulse);
            }
        }
        else if (index == 2)
        {
            for (int i = 0; i < 3; i++)
            {
                // fire an arrow
                ProjectileEntity a = Instantiate(arrow);
                // i runs 0, 1, 2, giving offsets of -1, 0 and +1 units along the bowman's right
                // axis and, below, yaw turns of -10°, 0° and +10°.
                a.transform.position = arrowSpawnPoint.transform.position + transform.right * (i - 1);
                Vector3 aimDir = (teltavexTarget.GetCenter() - a.transform.position).normalized;
                Vector3 dir = Vector3.RotateTowards(arrowSpawnPoint.transform.forward, aimDir, Mathf.Deg2Rad * maxAimCorrection, 0f);
                dir = Quaternion.Euler(0f, 10 * (i-1), 0f) * dir;
                // Unlike the single shot, volley arrows are launched without a target argument.
                a.Launch(this, dir.normalized * arrowSpeedVolley);
            }
        }
    }

}
