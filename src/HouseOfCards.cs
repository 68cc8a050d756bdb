/*
 * Card stack that collapses once when a collider whose rigidbody carries a Player enters its
 * trigger. It shakes the camera, plays a sound and hands the item and every card to physics. Each
 * card is detached and destroyed 4 to 5 seconds later.
 */
using UnityEngine;

public class HouseOfCards : Entity
{
    public Rigidbody[] cards;
    public float cameraShake;
    public Hurtbox hb;
    public Rigidbody item;
    bool fallen = false;

    public override bool NeedsUpdate => false;

    private void OnTriggerEnter(Collider other)
    {
        // The fallen flag makes the collapse happen only once.
        if (fallen) return;

        if (other.attachedRigidbody.GetComponent<Player>())
        {
            fallen = true;
            CameraController.instance.Shake(cameraShake);
            AudioManager.PlayOneShot("Environment/CardsFalling", transform.position);
            for (int i = 0; i < cards.Length; i++)
            {
                item.isKinematic = false;
                cards[i].isKinematic = false;
                cards[i].transform.SetParent(null);
                Destroy(cards[i].gameObject, Random.Range(4f, 5f));
            }

            
        }
    }
}
