using UnityEngine;

//sets the music mute parameter when the player enters the trigger
public class MusicMuteTrigger : MonoBehaviour
{
    public bool setMuted;
    public bool destroyAfterUse;
    
    private void OnTriggerEnter(Collider coll) {
        // Only the player's non-trigger collider counts, so player trigger volumes do not fire it.
        if (!coll.isTrigger && coll.gameObject.layer == (int)CollisionLayer.Player) {
            AudioManager.SetMusicMuted(setMuted ? 1 : 0);
            if (destroyAfterUse) {
                Destroy(gameObject);
            }
        }
    }
}
