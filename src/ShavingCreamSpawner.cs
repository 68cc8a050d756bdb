/*
 * Each interaction retires any existing platform and instantiates a new one at spawnPoint as a
 * child of this object. It waits two seconds, moves the platform toward endPoint with speed
 * ramping up over its first second of travel, and retires it on arrival. Interaction is refused
 * for summonBuffer seconds after each summon. Retiring plays the Die animation and destroys the
 * object five seconds later.
 */
using System.Collections;
using UnityEngine;

public class ShavingCreamSpawner : InteractableEntity
{
    public GameObject shavingCreamObject;
    private GameObject currentPlatform;
    private Animator shavingCreamAnim;
    private float summonBuffer = 4;
    public float travelSpeed;
    public Transform spawnPoint;
    public Transform endPoint;
    public AnimationCurve travelCurve;

    private float lastSummonedTime;
    /// <summary>
    /// Open only once more than summonBuffer seconds have passed since the last summon; e.g.
    /// summoned at 10 s, usable again after 14 s.
    /// </summary>
    public override bool interactable => lastSummonedTime + summonBuffer < Time.time;

    public override void Interact()
    {
        StartCoroutine(SummonShavingCream());
    }

    private IEnumerator SummonShavingCream()
    {
        yield return null;
        lastSummonedTime = Time.time;

        StartCoroutine(KillShavingCream(currentPlatform, shavingCreamAnim));

        currentPlatform = Instantiate(shavingCreamObject, spawnPoint.position, spawnPoint.rotation, transform);
        shavingCreamAnim = currentPlatform.GetComponent<Animator>();

        // Local copies keep this coroutine tied to its own platform even after a later summon
        // replaces currentPlatform.
        GameObject routinePlatform = currentPlatform;
        Animator routineAnim = shavingCreamAnim;

        AudioManager.PlayOneShot("Environment/Spawner_ShavingCreamSpawn", spawnPoint.position);

        yield return new WaitForSeconds(2);

        float travelTime = 0;
        // Stops when the platform is within 2 units of endPoint or has been destroyed elsewhere.
        while (routinePlatform != null && Vector3.Distance(routinePlatform.transform.position, endPoint.position) > 2)
        {
            travelTime += Time.deltaTime;
            // Mathf.Clamp01(travelTime) scales the step from zero up to full travelSpeed over the
            // first second; e.g. at 0.25 s the step is a quarter of travelSpeed * deltaTime.
            routinePlatform.transform.position = Vector3.MoveTowards(routinePlatform.transform.position, endPoint.transform.position, travelSpeed * Time.deltaTime * Mathf.Clamp01(travelTime));
            yield return null;
        }
        StartCoroutine(KillShavingCream(routinePlatform, routineAnim));
    }

    private IEnumerator KillShavingCream(GameObject obj, Animator anim)
    {
        // Returns at once on a missing object or animator, so the very first summon, with nothing
        // spawned yet, retires nothing.
        if (obj == null || anim == null)
            yield break;

        currentPlatform = null;
        shavingCreamAnim = null;
        anim.Play("Die");
        AudioManager.PlayOneShot("Environment/Spawner_ShavingCreamDie", obj.transform.position);
        float buffer = 5;
        while (buffer > 0)
        {
            buffer -= Time.deltaTime;
            yield return null;
        }

        Destroy(obj);
    }
}
