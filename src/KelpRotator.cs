/*
 * MonoBehaviour whose Start and Update hold no code.
 */
using UnityEngine;

public class KelpRotator : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
