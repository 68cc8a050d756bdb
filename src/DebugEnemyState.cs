/*
 * Each frame, copies the current AI state of the Enemy on this object into a read-only inspector
 * field.
 */
using NaughtyAttributes;
using UnityEngine;

public class DebugEnemyState : MonoBehaviour
{
	private Enemy e;

	[ReadOnly]
	public AIState state;

	private void Start()
	{
		this.e = base.GetComponent<Enemy>();
	}

	private void Update()
	{
		if (this.e)
		{
			this.state = this.e.currentAIState;
		}
	}
}
