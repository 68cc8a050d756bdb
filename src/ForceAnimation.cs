/*
 * Plays the named Animator state every time the object is enabled, finding the Animator once.
 */
using UnityEngine;

public class ForceAnimation : MonoBehaviour
{
    Animator anim;
    public string animationToForce;
    void OnEnable()
    {
        if (!anim)
        {
            anim = GetComponent<Animator>();
        }
        anim.Play(animationToForce);
    }
}
