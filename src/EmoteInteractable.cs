/*
 * Plays an emote on the player when interacted with, either one that ends on its own or an endless
 * one. OnEnable reads the matching clip length so that Animate can schedule AnimationEnd. Animate
 * locks and stops the player, faces or snaps them into place, and keeps them pinned to
 * snapTransform each physics step while isEmoting holds. After 1.5 s it lets the view end the
 * emote.
 */
using UnityEngine;
using System.Collections;
using NaughtyAttributes;

public class EmoteInteractable : InteractableEntity {
	public string stateName;
	public string clipName;
	public Transform snapTransform;
	public bool snapPosition = true;
	public bool isEndless;
	[ReadOnly]
	public float waitTime;
	public bool petting;
	public bool isBench;

	public override bool isEmoteInteractable {
		get { return true; }
	}

	public override bool NeedsUpdate {
		get {
			return false;
		}
	}

	protected override void OnEnable () {
		base.OnEnable();

		if( !isEndless ) {
			// gat animation clip's length
			foreach(AnimationClip clip in Player.singlePlayer.anim.runtimeAnimatorController.animationClips) {
				if( clip.name == clipName ) {
					waitTime = clip.length;
					break;
				}
			}
		}
		
	}

	// The entity does something when it is interacted with
	public override void Interact() {
		Animate();
		base.Interact();
		GUIManager.instance.contextPrompt.gameObject.SetActive( false );
	}

	public virtual void AnimationEnd() {
		Player.singlePlayer.EndEmoteAnim();
	}

	public virtual void Animate() {
		Player.singlePlayer.LockMovement( true, false );
		Player.singlePlayer.velocity = Vector3.zero;
		Player.singlePlayer.anim.SetBool( "Emoting", true );
		Player.singlePlayer.isEmoting = true;
		if( !isEndless ) {
			// The end fires 0.15 s before the clip finishes, e.g. a 2 s clip ends at 1.85 s.
			Invoke( "AnimationEnd", waitTime - .15f );
		}
		if( !isBench ) {
			// Points this object's forward horizontally from the player toward it.
			transform.forward = -Util.ZeroY( Player.singlePlayer.transform.position - transform.position );
		}
		Player.singlePlayer.anim.Play( stateName );
		if( snapPosition ) {
			Player.singlePlayer.SnapLook( snapTransform.forward );
			Player.singlePlayer.transform.position = snapTransform.position;
			// The coroutines are hosted on GameManager.instance, so they depend on that object
			// staying active rather than this one.
			GameManager.instance.StartCoroutine( EnsurePosition() );
			Player.singlePlayer.SnapLook( snapTransform.forward );
		} else {
			Player.singlePlayer.SnapLook( Util.ZeroY( transform.position - Player.singlePlayer.transform.position ) );
		}

		if( petting ) {
			// Petting pulls this body 1.25 units in front of the player's view, stops its motion
			// and turns it to face the view.
			rb.MovePosition( Player.singlePlayer.view.transform.position + Player.singlePlayer.view.transform.forward * 1.25f );
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			transform.forward = -Player.singlePlayer.view.transform.forward;


			GetComponentInChildren<Animator>().Play( "Teltavex" );
		}

		GameManager.instance.StartCoroutine( ForceCanEndEmote() );
	}

	IEnumerator ForceCanEndEmote() {
		yield return new WaitForSeconds( 1.5f );
		Player.singlePlayer.view.CanEndEmoteTrue();
	}

	public IEnumerator EnsurePosition() {
		// The loop ends once the player's isEmoting flag is cleared elsewhere.
		while(Player.singlePlayer.isEmoting) {
			yield return new WaitForFixedUpdate();
			Player.singlePlayer.rb.MovePosition( snapTransform.position );
		}
		yield break;
	}
}
