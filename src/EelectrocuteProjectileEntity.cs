/*
 * Flies a homing projectile that seeks the nearest live electrocutable in range, then a random
 * enemy in range, and chains from one hit target to the next. On enable, SearchRoutine polls
 * Search every quarter second. Each pick goes through PickHomingTarget, which zeroes searchTime
 * and sets drag and homingRate. When the current homing target is hit, HitSomething stops that
 * loop, stores the target in theGuyYouJustHit and starts a one-shot search for the next one. If
 * searchTime reaches maxSearchTime first, BreakOnHit plays the death animation and destroys the
 * projectile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;

public class EelectrocuteProjectileEntity : ProjectileEntity {
	[BoxGroup("Eelectrocute")]
	public float homingTargetRadius = 30f;
	[BoxGroup("Eelectrocute")]
	public ParticleSystem electrocuteFX;
	[BoxGroup("Eelectrocute")]
	public float electrocuteFXSize = .4f;
	[BoxGroup("Eelectrocute")]
	public float maxSearchTime = 2f;
	[BoxGroup("Eelectrocute")]
	public float homingIncreaseRate = 25f;


	/// <summary>
	/// Reused by the ground raycast in FixedUpdate.
	/// </summary>
	private RaycastHit hitInfo;
	/// <summary>
	/// Seconds since the last non-null pick. It grows in 0.25 s steps while searching and by
	/// Time.deltaTime while homing, so homing on one target also counts toward maxSearchTime.
	/// </summary>
	private float searchTime;
	/// <summary>
	/// The homing target last struck. Search skips it in its range checks and falls back to it only
	/// as a last resort.
	/// </summary>
	private Entity theGuyYouJustHit = null;

	protected override void OnEnable () {
	    StartCoroutine( SearchRoutine() );
	}

	private IEnumerator SearchRoutine() {
        // A short delay before the first search.
        yield return new WaitForSeconds(0.25f);
        while ( searchTime < maxSearchTime ) {
            if ( !homingTarget ) {
                PickHomingTarget( Search() );
                yield return new WaitForSeconds(0.25f);
                searchTime += 0.25f;
            } else {
                yield return null;
                // A target may be destroyed or die mid-flight. Clearing it sends the next
                // iteration back to the quarter-second search branch, with drag raised to 40.
                if ( !homingTarget || homingTarget.dead ) {
                    PickHomingTarget( null );
                }
                searchTime += Time.deltaTime;
            }
        }
        // Reached once searchTime hits maxSearchTime. For example, with the default of 2 and
        // nothing found, that is 8 empty searches.
        BreakOnHit();
    }

    private IEnumerator SearchForNextRoutine( HitEvent e ) {
	    yield return null;
	    Entity nextTarget = Search();
	    // Search clears theGuyYouJustHit whenever it returns some other target, so equality here
	    // means it fell back to the enemy just hit. Homing is then dropped for 0.5 s and resumed
	    // on that enemy only if it is still alive.
	    if ( nextTarget != theGuyYouJustHit ) {
	        PickHomingTarget( nextTarget );
        } else {
	        homingTarget = null;
            yield return new WaitForSeconds(0.5f);
            if ( !e.target.dead ) {
                PickHomingTarget( e.target );
            }
        }
    }

    protected override void BreakOnHit() {
        // The broken flag makes repeat calls do nothing.
        if ( broken ) return;
        broken = true;

        if ( travelEventEmitter ) {
            travelEventEmitter.Stop();
        }
        PickHomingTarget( null );

        view.anim.SetTrigger( "Die" );
        // Heavy drag plus the 1 s delayed Destroy let the "Die" animation play while the
        // projectile slows.
        rb.drag = 5;

        Destroy( gameObject, 1f );
    }

    /// <summary>
    /// Priority order: first the nearest live electrocutable within homingTargetRadius. If none is
    /// found, the last-hit target is used when it is not an Enemy. Next comes a random live enemy
    /// in range, and last of all the last-hit target if it is still alive. Any earlier choice
    /// clears theGuyYouJustHit.
    /// </summary>
    public Entity Search () {
        // check for nearby electrocutables
        Entity bestTarget = null;
        float distance = -1;

        for( int i=0; i<EelectrocuteInteractable.allEelectrocutables.Count; i++ ) {
            Entity targ = EelectrocuteInteractable.allEelectrocutables[i];

            if ( targ && targ.isActiveAndEnabled && !targ.dead ) {
                float newDist = Vector3.Distance( targ.transform.position, transform.position );
                if ( newDist < homingTargetRadius && targ != theGuyYouJustHit ) {
                    if ( !bestTarget || newDist < Vector3.Distance( bestTarget.transform.position, transform.position ) ) {
                        bestTarget = targ;
                    }
                }
            }
        }

        if ( !bestTarget && !(theGuyYouJustHit is Enemy) ) {
            bestTarget = theGuyYouJustHit;
        }

        if ( bestTarget ) {
            theGuyYouJustHit = null;
            return bestTarget;
        }

        List<Entity> nearbyEnemies = new List<Entity>();
        for( int i=0; i<Enemy.activeEnemies.Count; i++ ) {
            Entity targ = Enemy.activeEnemies[i];
            if ( targ && targ.isActiveAndEnabled && !targ.dead ) {
                float dist = Vector3.Distance( targ.transform.position, transform.position );
                if ( dist < homingTargetRadius && targ != theGuyYouJustHit ) {
                    nearbyEnemies.Add( targ );
                }
            }
        }

        if ( nearbyEnemies.Count > 0 ) {
            theGuyYouJustHit = null;
            // The int overload of Random.Range excludes its upper bound, so the index is always
            // valid.
            return nearbyEnemies[ Random.Range( 0, nearbyEnemies.Count ) ];
        }

        // Returned without clearing theGuyYouJustHit, which is how SearchForNextRoutine recognises
        // this case.
        if ( theGuyYouJustHit && theGuyYouJustHit.isActiveAndEnabled && !theGuyYouJustHit.dead ) {
            return theGuyYouJustHit;
        }
        return null;
    }

    private void PickHomingTarget( Entity target ) {
        homingTarget = target;
        if ( homingTarget ) {
            searchTime = 0;
        }
        // The drag is 20 while homing and 40 while searching. homingRate restarts at 200 and then
        // grows in FixedUpdate, e.g. with the default 25 it reaches 1450 after 50 physics steps.
        drag = homingTarget ? 20 : 40;
        homingRate = 200;
	}

	protected override void FixedUpdate() {
	    base.FixedUpdate();
	    // The ray starts 2 units up and is 3 long, so it finds ground from 2 above to 1 below.
	    // Ground above the projectile lifts it on top, and its vertical speed becomes upward at
	    // 66%, e.g. -6 becomes +3.96.
	    if ( Physics.Raycast( transform.position + Vector3.up * 2, Vector3.down, out hitInfo, 3, GlobalSettings.settings.groundLayers.value ) ) {
            if ( hitInfo.point.y > transform.position.y ) {
                transform.position = new Vector3( transform.position.x, hitInfo.point.y, transform.position.z );
                rb.velocity = new Vector3( rb.velocity.x, Mathf.Abs( rb.velocity.y * 0.66f ), rb.velocity.z );
            }
	    }
	    homingRate += homingIncreaseRate;
    }

    public override void HitSomething( HitEvent e ) {
	    OnSuccessfulHit( e );

        Explosion.Create( explosionOnImpact.gameObject, source, e.target.GetCenter(), 1f );

	    // An explosion spawns on every hit, but chaining happens only when the thing hit is the
	    // current homing target.
	    if ( e.target == homingTarget ) {
	        StopAllCoroutines();
	        theGuyYouJustHit = e.target;
	        StartCoroutine( SearchForNextRoutine( e ) );
	        timeLaunchedFlexible = Time.fixedTime;
        }
	}
}
