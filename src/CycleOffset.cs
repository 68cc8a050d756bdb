using UnityEngine;

/// <summary>
/// Gives each piece a random start point in its looping animation so pieces sharing an animation
/// move out of step.
/// </summary>
public class CycleOffset : MonoBehaviour
{
    private float offset;
    private Animator anim;

    /// <summary>
    /// Runs in Awake, so the offset is set once before the first animation update.
    /// </summary>
    private void Awake()
    {
        //Get the animator component from the object
        anim = gameObject.GetComponent<Animator>();

        //Generate random offset for animator component
        offset = Random.Range(-1f, 1f);

        //Set the Cycle Offset param in the animator so each anim starts at a random place
        //Prevents them from being synchronised to all start at the same time

        anim.SetFloat("CycleOffset", offset);

    }
}
