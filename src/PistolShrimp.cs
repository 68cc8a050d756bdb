/*
 * Ranged crab whose animation events fire an aimed projectile and make it hop when its line of
 * fire is blocked.
 */
using UnityEngine;
using NaughtyAttributes;

public class PistolShrimp : Crab
{
    [BoxGroup("Shrimp")]
    public ProjectileEntity arrow;
    [BoxGroup("Shrimp")]
    public  float bulletSpeed;
    [BoxGroup("Shrimp")]
    public  Transform bulletSpawnPoint;
    [BoxGroup("Shrimp")]
    public  float maxAimCorrection;
    [BoxGroup("Shrimp")]
    public float hopForce;
    /// <summary>
    /// Animation event hook: index 0 shoots, index 1 hops.
    /// </summary>
    public override void AnimationTrigger(int index)
    {
        if(index == 0)
        {
            ProjectileEntity newArrow = Instantiate(arrow);
            newArrow.transform.position = bulletSpawnPoint.transform.position;
            Vector3 bulletDir = (teltavexTarget.GetCenter() - newArrow.transform.position).normalized;
            // Turns the spawn point's facing toward the target by at most maxAimCorrection
            // degrees. Example: a target 30° off forward with maxAimCorrection 10 launches the
            // projectile 10° off forward.
            Vector3 rotateDir = Vector3.RotateTowards(bulletSpawnPoint.transform.forward, bulletDir, maxAimCorrection * Mathf.Deg2Rad, 0f);
            newArrow.Launch(this, rotateDir.normalized * bulletSpeed, teltavexTarget, true);
        }
        if(index == 1)
        {
            // Hops up with an impulse only when environment geometry blocks the line from the
            // muzzle to the target, with triggers ignored.
            if(Physics.Linecast(
                bulletSpawnPoint.transform.position, 
                teltavexTarget.GetCenter(), 
                GlobalSettings.settings.environmentLayers, 
                QueryTriggerInteraction.Ignore))
            rb.AddForce(Vector3.up * hopForce, ForceMode.Impulse);
            
        }
    }

}
