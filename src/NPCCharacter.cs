/*
 * Feeds the Animator a random cycle offset at start and, on inspector edits, the female flag and a
 * size normalised by four, so Tall gives 1.
 */
using UnityEngine;

public class NPCCharacter : MonoBehaviour
{
    public enum BodyType
    {
        Babby = 0, Baby = 1, Football = 2, Default = 3, Tall = 4
    }
    
    public Animator anim;
    public BodyType bodyType;
    public bool female = false;

    void Start()
    {
        anim.SetFloat("CycleOffset", Random.value);
    }

    void OnValidate()
    {
        anim.SetBool("Female", female);
        anim.SetFloat("Size", (int)bodyType / 4f);
    }
}
