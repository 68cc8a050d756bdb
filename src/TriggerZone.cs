/*
 * Base trigger that reacts to a non-trigger collider whose attached rigidbody carries Player. It
 * calls EnterZone plus eventOnEnter once per stay, and ignores entries while the player is dead, a
 * dialogue plays or the GUI is loading.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerZone : MonoBehaviour
{
	protected bool entered;

	public bool destroyOnEnter;

	public UnityEvent eventOnEnter;
	public UnityEvent eventOnExit;

	protected virtual void OnTriggerEnter(Collider coll)
	{
		if (entered)
			return;
		if (Player.singlePlayer.dead)
			return;
		if (DialogueManager.instance.playingScene)
			return;
		if (GUIManager.instance.IsLoading())
			return;
		
		if (!coll.isTrigger)
		{
			if (coll.attachedRigidbody && coll.attachedRigidbody.GetComponent<Player>())
			{
				entered = true;
				EnterZone();
				eventOnEnter.Invoke();
				if (destroyOnEnter)
					Destroy(this);
			}
		}
	}

	void OnTriggerExit(Collider coll)
	{
		if (!entered)
			return;

		if (!coll.isTrigger)
		{
			if (coll.attachedRigidbody && coll.attachedRigidbody.GetComponent<Player>())
			{
				// The flag resets before the dead check, so a zone exited while dead can fire
				// again later. With destroyOnEnter it stays set.
				if(!destroyOnEnter)
					entered = false;

				if (Player.singlePlayer.dead)
					return;

				ExitZone();
				eventOnExit.Invoke();
			}
		}
	}

	public virtual void EnterZone()
	{
	}

	public virtual void ExitZone()
	{

	}
}
