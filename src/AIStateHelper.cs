/*
 * Base for components that react to a sibling AIState: enabling caches the parent Character and
 * the AIState once, then routes each state entry to the overridable OnStateEntered.
 */
using NaughtyAttributes;
using UnityEngine;

public class AIStateHelper : MonoBehaviour
{
	protected Character character;
	protected AIState state;

	protected virtual void OnEnable()
	{
		if (!character)
			character = GetComponentInParent<Character>();
		if (!state)
			state = GetComponent<AIState>();

		state.OnStateEntered += OnStateEntered;
	}

	protected virtual void OnDisable()
	{
		state.OnStateEntered -= OnStateEntered;

	}

	protected virtual void OnStateEntered()
	{
		
	}
}
