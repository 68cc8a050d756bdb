/*
 * Declares a MonoBehaviour whose Start and Update methods have empty bodies.
 */
using UnityEngine;

public class NemmaSaviorCutscene : MonoBehaviour
{
    void Start()
    {

    }
    void Update()
    {
    }
}
