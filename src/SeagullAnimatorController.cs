/*
 * Randomizes each seagull's animation on wake: about half get the flip bool set, and speed is
 * drawn between 0.8 and 2.
 */
using UnityEngine;

public class seagullAnimatorController : MonoBehaviour
{
    [SerializeField] Animator anim;

    void Awake()
    {
        if (Random.Range(-1f, 1f) > 0)
            anim.SetBool("flip", true);
        else
            anim.SetBool("flip", false);

        float randomSpeedOffset = Random.RandomRange(0.8f, 2f);
        anim.SetFloat("speed", randomSpeedOffset);
    }
}
