/*
 * Every time the object is enabled, isSitting is copied into the animator's Sitting bool.
 */
using UnityEngine;

public class Sitting : MonoBehaviour
{
    public Animator animator;
    public bool isSitting;

    public void OnEnable()
    {
        animator.SetBool("Sitting", isSitting);
    }
}
