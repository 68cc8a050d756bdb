/*
 * A bubble that bounces the player and dies with a pop sound and a detached explosion. Its die
 * routine makes it kinematic and scales it along scaleCurve for one second. It then releases it to
 * float upward at floatSpeed and kills it after lifetime seconds.
 */
using System.Collections;
using UnityEngine;

public class BubbleEntity : Entity
{

    public GameObject explosion;

    public float floatSpeed = 5;
    public float lifetime = 5;

    public AnimationCurve scaleCurve;

	public override bool bouncePlayer => true;

	protected override void OnEnable()
    {
        base.OnEnable();
    }

    IEnumerator DieRoutine()
    {
        rb.isKinematic = true;

        float t = 0;

        while(t < 1)
        {
            transform.localScale = Vector3.one * scaleCurve.Evaluate(t);
            t += Time.deltaTime;
            yield return null;
        }

        rb.isKinematic = false;
        rb.velocity = new Vector3(0, floatSpeed, 0);

        yield return new WaitForSeconds(lifetime);

        Die(null);
    }

    public override void Die(HitEvent killEvent)
    {
        AudioManager.PlayOneShot("Environment/Spawner_BubblePop", transform.position);
        explosion.SetActive(true);
        explosion.transform.SetParent(null);
        base.Die(killEvent);
    }

}
