/*
 * Exposes a callable method that clears the assigned Animator's Unlocked bool.
 */
using UnityEngine;

public class AnimationTimer : MonoBehaviour {
		public Animator anim;

		public void setFalse()
		{
			anim.SetBool("Unlocked", false);
		}
}
