/*
 * Seahorse crab that shoots coloured pills, driven by animation events through AnimationTrigger:
 * event 0 fires the loaded pill at teltavexTarget, event 1 hops when the environment blocks the
 * line to that target, and event 2 reloads with a random colour. The colour index chosen on reload
 * is stored and handed to the next pill, so the projectile matches the pill shown in the mouth.
 */
using System;

using NaughtyAttributes;
using UnityEngine;

public class Seahorse : Crab
{
    [BoxGroup("Seahorse")]
    public PillProjectileEntity pill;
    [BoxGroup("Seahorse")]
    public Vector2 pillSpeed;
    [BoxGroup("Seahorse")]
    public Vector2 pillShootDistance;
    [BoxGroup("Seahorse")]
    public Transform arrowSpawnPoint;
    [BoxGroup("Seahorse")]
    public float maxAimCorrection;
    [BoxGroup("Seahorse")]
    public float hopForce;
    public MeshRenderer mouthPillMR;
    public Material[] mouthPillMats;

    public GameObject fxExplosionBare;
    private int randomColor;

    protected override void Start()
    {
        // Spawns one pooled explosion at the origin and deactivates it right away, before base
        // start-up.
        ParticleManager.instance.SpawnFromPool(fxExplosionBare, Vector3.zero).SetActive(false);
        base.Start();
    }
    
    public override void AnimationTrigger(int index)
    {
        if(index == 0)
        {
            if(!teltavexTarget)
                return;

            //Shoot pill
            view.anim.SetBool("Loaded", false);

            PillProjectileEntity pillInstance = Instantiate(pill);
            mouthPillMR.enabled = false;
            pillInstance.randomColor = randomColor;
            pillInstance.transform.position = arrowSpawnPoint.transform.position; 

            // Leads the target by two units along its velocity direction, whatever its speed.
            Vector3 predictedPosition = teltavexTarget.rb ? teltavexTarget.rb.velocity.normalized * 2 :  Vector3.zero;
            Vector3 targetPosition = teltavexTarget.GetCenter() + predictedPosition + Vector3.up;
            Vector3 dirToTargetPosition = (targetPosition - pillInstance.transform.position).normalized;

            // Turns from the spawn point's facing by at most maxAimCorrection degrees toward the
            // target.
            Vector3 dirForArrow = Vector3.RotateTowards(arrowSpawnPoint.transform.forward, dirToTargetPosition, Mathf.Deg2Rad * maxAimCorrection, 0);

            // Speed is chosen between pillSpeed.x and pillSpeed.y according to distance within
            // pillShootDistance.
            float projectileSpeed = Util.RangeLerp(pillSpeed.x, pillSpeed.y, pillShootDistance.x, pillShootDistance.y, Vector3.Distance(transform.position, teltavexTarget.transform.position));
            
            pillInstance.Launch(this, dirForArrow.normalized * projectileSpeed, null);
        }
        if(index == 1)
        {
            //Hop when exhaling
            if(teltavexTarget && Physics.Linecast(arrowSpawnPoint.transform.position, teltavexTarget.GetCenter(), GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
            {
                // VelocityChange adds the hop speed directly, ignoring mass.
                rb.AddForce(Vector3.up * hopForce, ForceMode.VelocityChange);
            }
        }
        if(index == 2)
        {
            //Reload pill
            view.anim.SetBool("Loaded", true);
            mouthPillMR.enabled = true;
            randomColor = UnityEngine.Random.Range(0, mouthPillMats.Length);
            mouthPillMR.sharedMaterial = mouthPillMats[randomColor];
        }
    }
}
