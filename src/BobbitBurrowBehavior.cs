using UnityEngine;

/// <summary>
/// Keeps the worm's burrowed flag and the animator's Burrowed bool in step with this animator
/// state.
/// </summary>
public class BobbitBurrowBehavior : StateMachineBehaviour
{
    protected BobbitWorm bobbitWorm;

    /// <summary>
    /// The owner is looked up lazily in every callback, since the behaviour may run before one has
    /// been found.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!bobbitWorm)
        {
            bobbitWorm = animator.GetComponentInParent<BobbitWorm>();
        }

        if (bobbitWorm)
        {
            bobbitWorm.burrowed = true;
            animator.SetBool("Burrowed", bobbitWorm.burrowed);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!bobbitWorm)
        {
            bobbitWorm = animator.GetComponentInParent<BobbitWorm>();
        }

        if (bobbitWorm)
        {
            bobbitWorm.burrowed = false;
            animator.SetBool("Burrowed", bobbitWorm.burrowed);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!bobbitWorm)
        {
            bobbitWorm = animator.GetComponentInParent<BobbitWorm>();
        }

        if (bobbitWorm)
        {
            // Set again on every update so it returns to true if something else cleared it while
            // the state is active.
            bobbitWorm.burrowed = true;
            animator.SetBool("Burrowed", bobbitWorm.burrowed);
        }
    }
    
    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }


    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }
}
