/*
 * On enable, optionally hides the enemy underground with focus off, and picks BodySize 0, 1 or 2,
 * as integer Random.Range excludes its maximum.
 */
using UnityEngine;

public class RangoonEnemyShape : MonoBehaviour
{
	public bool hidingOnStart;
	public Animator anim;
	public bool preventTeltavexUntilManuallyUnhidden;
	
	void OnEnable ()
	{
		if (!anim)
			return;

		if (hidingOnStart)
		{
			anim.SetFloat("Underground", 1);
			Enemy enemy = GetComponent<Enemy>();
			if (enemy)
				enemy.focusEnabled = false;
			if (preventTeltavexUntilManuallyUnhidden && enemy)
				enemy.preventVisualTeltavex = true;
		}
		anim.SetFloat("BodySize", Random.Range(0, 3));
	}
}
