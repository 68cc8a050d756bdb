/*
 * Breakable prop that reacts to its first damaging hit. It reports itself killed, optionally calls
 * Teltavex on a linked Crab, and runs a timed countdown. At the end of the countdown it spawns an
 * Explosion and destroys itself. The countdown pulses the first enabled renderer and plays tick
 * sounds at 0, 1/2, 3/4 and the full waitTime.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using NaughtyAttributes;

public class ExplosiveProp : Entity
{
    public bool teltavexEnemy;
    public Crab enemyToTeltavex;
    public float hitEventKnockbackMultiplier = 1f;

    [BoxGroup("Explosion")]
    public GameObject explosion;
    [BoxGroup("Explosion")]
    public Transform explosionPosition;

    [BoxGroup("Explosion")]
    public float waitTime = 1f;

    private bool exploded;

    protected override bool ProcessHitEvent(HitEvent e)
    {
        // Once exploded, further hits return false and are not processed, so only one countdown
        // can start.
        if (!exploded && e.damage > 0)
        {
            exploded = true;
            damageCache.Add(e);
            base.ProcessHitEvent(e);

            Explode(e);

            // The attacker's view also gets hit pause.
            if (e.source.hasView)
                e.source.view.AddHitPause(HITWEIGHT.Default);

            return true;
        }
        return false;
    }

    protected void Explode(HitEvent e)
    {
        if (teltavexEnemy)
        {
            enemyToTeltavex.Teltavex();
        }

        GameManager.events.TriggerEntityKilled(e);
        StartCoroutine(ExplodeRoutine());
    }

    public IEnumerator ExplodeRoutine()
    {
        Renderer renderer = view.firstEnabledRenderer;
        // Each pulse snaps the renderer to 110% of its initial x scale, applied uniformly, and
        // eases back. With waitTime 1 the pulses last 0.5, 0.25 and 0.25 s.
        float initScale = renderer.transform.localScale.x;
        float finalScale = initScale * 1.1f;

        view.PlaySound("Seahorse/Seahorse_Tick");
        renderer.material.DOFloat(1, "_SubsurfaceStrength", waitTime * 0.25f).SetEase(Ease.OutCubic);

        renderer.transform.localScale = finalScale * Vector3.one;
        renderer.transform.DOScale(initScale, waitTime / 2).SetEase(Ease.OutCubic);
        yield return new WaitForSeconds(waitTime / 2);

        renderer.transform.localScale = finalScale * Vector3.one;
        renderer.transform.DOScale(initScale, waitTime / 4).SetEase(Ease.OutCubic);

        view.PlaySound("Seahorse/Seahorse_Tick");
        yield return new WaitForSeconds(waitTime / 4);

        renderer.transform.localScale = finalScale * Vector3.one;
        renderer.transform.DOScale(initScale, waitTime / 4).SetEase(Ease.OutCubic);

        view.PlaySound("Seahorse/Seahorse_Tick");

        yield return new WaitForSeconds(waitTime / 4);
        view.PlaySound("Seahorse/Seahorse_Tick");
        // The source is null, so the resulting Explosion is its own source and counts as Neutral.
        Explosion.Create(explosion, null, explosionPosition.position);
        Destroy(gameObject);
    }

    [Button]
    public void Break()
    {
        // Inspector button that triggers the explosion sequence with a null hit event.
        Explode(null);
    }
}
