/*
 * Pauses the editor through Debug.Break each time the sibling state is entered.
 */
using UnityEngine;

public class DebugBreakOnEntry : AIStateHelper
{
	protected override void OnStateEntered()
	{

		Debug.Break();
	}
}
