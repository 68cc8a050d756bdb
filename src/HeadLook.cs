using UnityEngine;

public class HeadLook : MonoBehaviour
{
	public bool forcePlayerLook;
	public Enemy enemy;
	public UnityEngine.Animations.Rigging.MultiAimConstraint headLook;

	protected void LateUpdate()
	{
		UpdateLook();
	}

	void UpdateLook()
	{
		// When both checks pass, the teltavex target set in the second block wins over the player.
		if (forcePlayerLook && !enemy.dead)
		{
			headLook.transform.position = Player.singlePlayer.GetCenter();
			// Exponential ease at rate 5 per second, so the weight approaches 1 without a hard
			// snap.
			headLook.weight = Mathf.Lerp(headLook.weight, 1f, Time.deltaTime * 5);
		}

		if (enemy.teltavexTarget && enemy.teltavex && !enemy.dead)
		{
			headLook.transform.position = enemy.teltavexTarget.GetCenter();
			headLook.weight = Mathf.Lerp(headLook.weight, 1f, Time.deltaTime * 5);
		}
		else if (!forcePlayerLook || enemy.dead)
		{
			// Revert back
			headLook.weight = Mathf.Lerp(headLook.weight, 0f, Time.deltaTime * 5);
		}
	}
}
