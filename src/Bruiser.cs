/*
 * A Crab that fades animator layer 1 out while attacking and back in otherwise, bumps its shield
 * on block and can drop a gunk puddle.
 */
using UnityEngine;

using NaughtyAttributes;

public class Bruiser : Crab
{
    public float lerpSpeed = 5f;

    public GameObject gunkPuddle;
    public Transform gunkPuddleSpawnPoint;

    protected override void PhysicsUpdate()
    {
        base.PhysicsUpdate();
        // Closes a fraction of the gap each physics step, e.g. lerpSpeed 5 at 0.02 s closes 10%
        // per step.
        float weight = Mathf.Lerp(view.anim.GetLayerWeight(1), attacking ? 0 : 1, Time.fixedDeltaTime * lerpSpeed);
        view.anim.SetLayerWeight(1, weight);
    }

    protected override void PlayBlockEffect(HitEvent e)
    {
        base.PlayBlockEffect(e);
        view.anim.Play("BumpShield", 1, 0f);
    }

    public void SpawnGunkPuddle()
    {
        if (gunkPuddle)
        {
            GameObject p = Instantiate(gunkPuddle, transform);
            // Detached keeping its world pose, then placed at the spawn point with a random yaw
            // and 1.5 scale.
            p.transform.SetParent(null, true);
            p.transform.position = gunkPuddleSpawnPoint.position;
            p.transform.rotation = Quaternion.Euler(0f, Random.value * 360f, 0f);
            p.transform.localScale = Vector3.one * 1.5f;
        }
    }
}
