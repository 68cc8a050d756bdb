/*
 * On each enable, copies jumpingJacks into the animator's JumpingJacks bool.
 */
using UnityEngine;

public class JumpingJacks : MonoBehaviour
{
    public Animator animator;
    public bool jumpingJacks;

    public void OnEnable()
    {
        animator.SetBool("JumpingJacks", jumpingJacks);
    }
}
