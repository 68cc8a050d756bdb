/*
 * Makes a hitbox electrocute whatever it strikes. On enable it ensures the sibling Hitbox carries
 * the Electrocute tag and subscribes to the global entity-hit event, acting only on hits from that
 * hitbox. Characters are electrocuted for enemyElectrocuteTime, while electrocutable interactables
 * are made to Interact.
 */
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;

public class ElectrocuteOnHit : MonoBehaviour {
    public float enemyElectrocuteTime = 2f;
    public bool opensDoors;
    private Hitbox hitbox;
	public bool dontShockTheSameGuyTwice;
	Entity previousGuyIShocked;

    [Button]
    public void AssureElectrocute() {
        if (hitbox == null) {
            hitbox = GetComponent<Hitbox>();
        }
        if (!hitbox.hitboxTag.HasFlag(HitboxTag.Electrocute)) {
            hitbox.hitboxTag |= HitboxTag.Electrocute;
        }
    }

    private void OnEnable() {
        hitbox = GetComponent<Hitbox>();
        AssureElectrocute();
        GameManager.events.OnEntityHit += ProcessEntityHit;
    }

    private void OnDisable() {
        // Paired with the subscription in OnEnable so a disabled instance stops reacting to hits.
        GameManager.events.OnEntityHit -= ProcessEntityHit;
    }

    private void ProcessEntityHit( HitEvent e ) {
        if ( e.hitbox != hitbox ) {
            return;
        }
        if ( e.target is Character characterHit ) {
			if (previousGuyIShocked)
				Teltavex.LogError("SHOCK Target: " + e.target.name + " previous guy is: " + previousGuyIShocked.gameObject.name);
			else
				Teltavex.LogError("SHOCK Target: " + e.target.name + " previous guy is null");

			// Only the single most recent character is compared, so alternating between two
			// characters still shocks both.
			if (dontShockTheSameGuyTwice && previousGuyIShocked != null && e.target.Equals(previousGuyIShocked))
				return;
			if ( characterHit is Player ) {
                characterHit.Electrocute( enemyElectrocuteTime );
				previousGuyIShocked = e.target;
				return;
            } else if ( characterHit ) {
                characterHit.Electrocute( enemyElectrocuteTime );
				previousGuyIShocked = e.target;
				return;
            }
        } else if ( e.target is EelectrocuteInteractable interactable ) {
            // Interactables never update previousGuyIShocked.
            interactable.Interact();
        }
    }
}
