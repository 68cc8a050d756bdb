/*
 * Pickup that is pulled toward the player after a short delay and grants umami plus a
 * ChumInTheWater status effect on contact. It destroys itself on contact or after a lifetime taken
 * from global settings, whichever comes first. Its travel loop sound stops whenever it is
 * destroyed.
 */
using UnityEngine;

public class ChumInteractable : MonoBehaviour
{
    private Rigidbody rb;

    private int umamiRechargeTier;

    public float delayBeforeZoop = 0.5f;
    public float zoopForce;
    public float zoopRotateSpeed;

    private float timeStarted;
    private bool interacted = false;

    protected void OnEnable() {
        // The lifetime timer is scheduled on every enable.
        Destroy(gameObject, GlobalSettings.settings.statusEffects.chumInteractionLifetime);
    }

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }
    void Start() {
        AudioManager.PlayOneShot("Player/Skills/CircleOfLife");
        AudioManager.StartLoop("Player/Skills/CircleOfLifeTravelLoop", transform);
    }

    public void FixedUpdate() {
        // timeStarted stays 0 until Initialize runs, so an uninitialised object starts pulling
        // once fixedTime passes delayBeforeZoop.
        if (Time.fixedTime > timeStarted + delayBeforeZoop) {
            Vector3 targetVec = (Player.singlePlayer.GetCenter() - transform.position).normalized;
            rb.AddForce(zoopForce * targetVec);
            // The velocity direction is turned toward the player by a bounded angle per step; a
            // maxMagnitudeDelta of 0 keeps its speed unchanged.
            rb.velocity = Vector3.RotateTowards(rb.velocity, targetVec, Mathf.Rad2Deg * zoopRotateSpeed * Time.fixedDeltaTime, 0);
        }
    }

    public void Initialize() {
        timeStarted = Time.fixedTime;
        // Every call sets the recharge to the same fixed 100 umami.
        umamiRechargeTier = 100;
    }
    public void Interact() {
        // Destroy only takes effect at the end of the frame, so this flag stops a second trigger
        // from granting the reward twice.
        if (!interacted) {
            interacted = true;
            Player.singlePlayer.GainUmami(umamiRechargeTier);
            Player.singlePlayer.statusEffects.AddStatusEffect(new ChumInTheWater());
            Destroy(gameObject);
        }
    }
    private void OnDestroy() {
        AudioManager.StopLoop("Player/Skills/CircleOfLifeTravelLoop", transform);
    }
    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) Interact();
    }
}
