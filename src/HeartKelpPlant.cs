/*
 * Turns an interaction into a one-time drop. The plant dissolves, hides its pod and launches a new
 * pod object with a random upward impulse and spin, then destroys itself.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class HeartKelpPlant : InteractableEntity
{
    [SerializeField]
    private GameObject heartKelpPod = null;
    [SerializeField]
    private Transform heartKelpSpawnPoint = null;

    [SerializeField]
    private float spawnForce = 15f;
    [SerializeField]
    private float spawnTorque = 40f;

    [SerializeField]
    private Collider col;

    public MeshRenderer mesh;
    public GameObject pod;

    private bool kelpDropped = false;
    public override bool NeedsUpdate => false;
    /// <summary>
    /// Once Drop runs, kelpDropped stays true, so the plant stops reporting itself as interactable.
    /// </summary>
    public override bool interactable => !kelpDropped;

    public override void Interact()
    {
        StartCoroutine(Drop());
    }

    private IEnumerator Drop()
    {
        kelpDropped = true;

        col.enabled = false;

        // The 2 second dissolve matches the 2 second delayed Destroy in SpawnHeartKelp.
        mesh.material.DOFloat(0f, "_Dissolve", 2f).SetEase(Ease.OutCubic);

        yield return new WaitForSeconds(0.3f);

        pod.SetActive(false);

        SpawnHeartKelp();
    }

    public void SpawnHeartKelp()
    {
        AudioManager.PlayOneShot("Environment/Heartkelp", transform.position, false);

        GameObject tempPod = Instantiate(heartKelpPod, transform);
        // The pod is unparented and moved to the game scene, so destroying this plant two seconds
        // later does not take the pod with it.
        tempPod.transform.SetParent(null);
        LevelDirector.instance.MoveObjectToGameScene(tempPod);
        tempPod.transform.position = heartKelpSpawnPoint.position;

        Rigidbody rb = tempPod.GetComponent<Rigidbody>();

        // y is fixed at 1 and x and z lie in -1 to 1, so after normalizing the push points upward;
        // (1, 1, 1) becomes about (0.58, 0.58, 0.58).
        Vector3 randForce = new Vector3(
            Random.Range(-1f, 1f),
            1,
            Random.Range(-1f, 1f)
        ).normalized;

        rb.AddForce(randForce * spawnForce, ForceMode.Impulse);

        Vector3 randTorque = new Vector3(
            Random.Range(-1f, 1f),
            Random.Range(-1f, 1f),
            Random.Range(-1f, 1f)
        );

        rb.AddTorque(randTorque * spawnTorque);

        Destroy(gameObject, 2f);
    }
}
