/*
 * Before picking the next state, sets an animator float to a random 0 or 1, because Random.Range's
 * int overload excludes 2.
 */
using UnityEngine;

public class RandomMeleeAttackState : MeleeAttackState {
	public string randomFloatName;

	protected override void PickNextState(bool fallBackToDefault = true) {
		float rand = Random.Range(0, 2);

		character.view.anim.SetFloat(randomFloatName, rand);

		base.PickNextState(fallBackToDefault);
	}

}
