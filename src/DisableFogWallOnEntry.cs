/*
 * On every frame the enemy spends in the sibling state, asks its boss script, if it has one, to
 * disable the fog wall.
 */
using UnityEngine;

public class DisableFogWallOnEntry : AIStateHelper
{
	Enemy enemy { get; set; }
	
	protected override void OnEnable()
	{
		base.OnEnable();
		enemy = character as Enemy;
	}

	private void Update()
	{
		TryPlayBanter();
	}

	private void TryPlayBanter()
	{
		if (enemy.currentAIState == state && enemy.bossScript)
		{
			enemy.bossScript.DisableFogWall();
		}
	}
}
