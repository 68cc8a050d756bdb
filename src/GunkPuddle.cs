/*
 * Gunk puddle that snaps itself and each bone onto the ground below in Start. Unless despawnTime
 * is 0 or less, it splashes on enable and calls Die after despawnTime seconds. Die removes the
 * sludge trigger, stops the particles, plays the despawn animation and destroys the object 2 s
 * later.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GunkPuddle : MonoBehaviour
{
    public Animator anim;
    public SludgeTrigger sludgeTrigger;
    public float verticalOffset;

    [NaughtyAttributes.InfoBox("If 0, despawn is turned off")]
    public float despawnTime = 15f;

    public List<GameObject> bones;

    public ParticleSystem gunkParticles;

    private bool dying;

    private void OnEnable()
    {
        // With a despawnTime of 0 or less, neither the splash nor the timer starts.
        if (despawnTime <= 0) return;
        ParticleManager.instance.Spawn(ParticleManager.instance.gunkSplash, transform.position);
        StartCoroutine(DestroyGunkPuddleAfterTimer());
    }

    IEnumerator DestroyGunkPuddleAfterTimer()
    {
        yield return new WaitForSeconds(despawnTime);
        Die();
    }

    public void Die()
    {
        // Guards against repeated calls, for example from the timer plus an outside caller, so the
        // teardown runs once.
        if (dying) return;

        dying = true;
        Destroy(sludgeTrigger);
        gunkParticles.Stop();
        anim.Play("GunkPuddleDespawn");
        Destroy(gameObject, 2f);
    }

    private void Start()
    {
        RaycastHit hit;
        // Starts 10 units above and casts down up to 100 units, ignoring triggers, so ground up to
        // 90 units below is found.
        Physics.Raycast(transform.position + Vector3.up * 10, Vector3.down, out hit, 100, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore);
        transform.position = hit.point;

        for (int i = 0; i < bones.Count; i++)
        {
            Physics.Raycast(bones[i].transform.position + Vector3.up * 10, Vector3.down, out hit, 100, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore);
            // Each bone sits verticalOffset below the ground point found under it.
            bones[i].transform.position = hit.point + Vector3.down * verticalOffset;
        }
    }
}
