/*
 * Crab subclass driven by animation events: index 0 starts a coroutine that places a chain of
 * electric explosions stepping forward along the ground, and index 1 spawns the ring projectile at
 * electrocuteTransform; other indices do nothing here.
 */
using System.Collections;
using UnityEngine;

public class Stunpounder : Crab
{
    public Transform electrocuteTransform;
    public ProjectileEntity ringPrefab;
    public Explosion electrocuteAOEPrefab;
    public float maxDistance;
    public int shockTimes;
    public float shockYieldTime = 0.2f;
    public override void AnimationTrigger(int index)
    {
        if (index == 0)
        {
            StartCoroutine(LightningLine());
        }
        else if (index == 1)
        {
            SpawnBigElectro();
        }
    }

    IEnumerator LightningLine()
    {
        Vector3 startPos = electrocuteTransform.position;

        for (int i = 0; i < shockTimes; i++)
        {
            // Clamp01(i) is 0 on the first step and 1 after it, and startPos advances each loop,
            // so blasts sit maxDistance/shockTimes apart; 10 and 5 give 0, 2, 4, 6, 8 along the
            // current forward.
            Vector3 currentPos = startPos + transform.forward * maxDistance * ((float)Mathf.Clamp01(i) / shockTimes);

            // Casts down from 10 units above over 20, snapping to ground within 10 units of the
            // current height; on a miss the unsnapped point is kept.
            if (Physics.Raycast(currentPos + Vector3.up * 10, -Vector3.up, out RaycastHit raycasthh, 20f, (int)GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
            {
                currentPos = raycasthh.point;
            }
            Explosion.Create(electrocuteAOEPrefab.gameObject, this, currentPos, 1f);

            startPos = currentPos;
            yield return new WaitForSeconds(shockYieldTime);
        }
    }

    void SpawnBigElectro()
    {
        ProjectileEntity projectile = Instantiate<ProjectileEntity>(ringPrefab);
        projectile.Launch(this, Vector3.zero);
        // The position is assigned after Launch, at the electrocute point.
        projectile.transform.position = electrocuteTransform.position;
    }
}
