using DG.Tweening;
using UnityEngine;

public class CrystalSummon : MonoBehaviour
{
    [HideInInspector]
    public Enemy summoner;

    public StaticHitbox hitbox;
    public GameObject crystalBreakParticle;

    public void Initialize(Enemy summoner)
    {
        this.summoner = summoner;
    }
    private void OnEnable()
    {
        // Subscribed only while enabled, so a disabled or destroyed crystal stops receiving hits.
        GameManager.events.OnEntityHit += TestPlayerHit;
    }

    private void OnDisable()
    {
        GameManager.events.OnEntityHit -= TestPlayerHit;
    }
    private void TestPlayerHit(HitEvent hitEvent)
    {
        // Shatters when the player is hit by this crystal's own hitbox, and only once Initialize
        // has set a summoner.
        if(summoner && hitEvent.target == Player.singlePlayer && hitEvent.hitbox == hitbox && this.gameObject) {
            ShatterCrystal();
        }
    }

    public void ShatterCrystal()
    {
        // Skips a crystal that has already been destroyed.
        if(this) {
            Instantiate(crystalBreakParticle, this.transform.position, Quaternion.identity);
            AudioManager.PlayOneShot("Enemy/Petroch/Petroch_CrystalBurst", this.transform.position);
            CameraController.instance.ProximityShake(1, this.transform.position);

            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Any collision shatters it.
    /// </summary>
    public void OnCollisionEnter(Collision collision)
    {
        ShatterCrystal();
    }
}
