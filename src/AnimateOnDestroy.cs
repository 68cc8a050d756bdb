/*
 * Plays an animator trigger when one chosen entity is killed, and can record a save state so that
 * the object removes itself on later loads. While enabled, it listens to the global entity-killed
 * event and compares each kill's target with entityToPoll. On a match it fires the trigger and, if
 * setSaveState is on, writes saveState to saveStateObject.
 */
using NaughtyAttributes;
using UnityEngine;

public class AnimateOnDestroy : MonoBehaviour {
	public Animator animator;
	public string trigger;
	public Entity entityToPoll;
	public bool setSaveState;
	
	[ShowIf(nameof(setSaveState))] public SaveStateObject saveStateObject;
	[ShowIf(nameof(setSaveState))] public int saveState;
	
	[ShowIf(nameof(setSaveState))] public int destroyIfState = -1;

	void Start() {
		// If the stored state already equals destroyIfState, the object is removed before it can
		// react; with the default of -1, that happens only when the stored state is -1.
		if (setSaveState && destroyIfState == saveStateObject.state) {
			Destroy(gameObject);
		}
	}

	void OnEnable () {
		GameManager.events.OnEntityKilled += TestEntityKilled;
	}
	void OnDisable () {
		GameManager.events.OnEntityKilled -= TestEntityKilled;
	}
	void TestEntityKilled(HitEvent killEvent) {
		if (killEvent.target == entityToPoll) {
			animator.SetTrigger (trigger);

			if (setSaveState)
			{
				saveStateObject.SaveToFile(saveState);
			}
		}
	}
}
