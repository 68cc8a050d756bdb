/*
 * Animator state behaviour that flags the parent dialogue box as animating in while this state
 * runs, finding the box lazily on first use.
 */
using UnityEngine;

public class DialogueBoxAnimateInBehavior : StateMachineBehaviour
{
	protected DialogueBox box;
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!box)
			box = animator.GetComponentInParent<DialogueBox>();

		box.animatingIn = true;
	}
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!box)
			box = animator.GetComponentInParent<DialogueBox>();

		box.animatingIn = false;
	}
}
