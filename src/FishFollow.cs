/*
 * Start and Update have empty bodies, so this component does no work when attached.
 */
using UnityEngine;

public class FishFollow : MonoBehaviour
{
    void Start()
    {

    }


    void Update()
    {

    }
}
