/*
 * Trigger volume for pits. A character entering it is pushed straight down, then the player goes
 * through the cliff-fall routine and any other character dies, each followed by optional splash
 * effects. A dead player's collider with no Character parent starts the cliff respawn and the
 * death-pit camera once.
 */
using UnityEngine;

public class DeathPit : MonoBehaviour
{
    public bool dealDamage = true;

    public bool playSplashSFX;
    public bool playSplashIntoWater;

	private void OnTriggerEnter(Collider coll)
    {
        // Trigger colliders are ignored, so only solid bodies set the pit off.
        if (coll.isTrigger)
            return;

        var entity = coll.GetComponentInParent<Character>();
        if(!!entity)
        {
            if (entity.rb)
            {
                // Keeps the speed but points it downward, e.g. a velocity of (3, 0, 4) becomes (0,
                // -5, 0).
                entity.rb.velocity = Vector3.down * entity.rb.velocity.magnitude;
            }
            
            Player player = entity as Player;
            if (!!player)
            {
                if (DebugSettings.settings.noClipActive)
                    return;

                // During a cutscene, an ongoing cliff respawn or grappling, the player takes no
                // fall and no effects play.
                if (!DialogueManager.instance.playingCutscene && !player.respawningFromCliff && !player.grappling)
                {
                    player.FallOffCliff(dealDamage);
                    PlayFX();
                }
            }
            else
            {
                entity.Die(new HitEvent(entity));
                PlayFX();
            }
        }
        else if (Player.singlePlayer.dead && coll.gameObject.CompareTag("Player") && !Player.singlePlayer.respawningFromCliff)
        {
            // Setting the flag first stops later trigger entries from starting the respawn again.
            Player.singlePlayer.respawningFromCliff = true;
            CameraController.instance.state = CameraController.CameraState.Deathpit;
            PlayFX();
        }
	}

    private void PlayFX()
	{
        if(playSplashSFX)
		{
            AudioManager.PlayOneShot("Environment/ObjectGunkFall_NoDissolve", Player.singlePlayer.transform.position);
        }

        if(playSplashIntoWater)
		{
            AudioManager.PlayOneShot("Player/PlayerWater_Enter_Mono");
            Player.singlePlayer.SplashIntoWater();
        }
	}
}
