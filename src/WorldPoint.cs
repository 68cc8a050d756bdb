/*
 * Spawn point tied to a loading gate. It runs in edit mode too, and on Awake it logs an error when
 * no gate is assigned but keeps running.
 */
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
[ExecuteAlways]
public class WorldPoint : MonoBehaviour
{
    [BoxGroup("Setup")]
    public LayerMask layerMask;
    
    [BoxGroup("Setup")]
    public LoadingZone loadingGate;


    private void Awake()
    {
        if (loadingGate == null)
        {
            Teltavex.LogError(name + " spawn point does not have a loading gate. its null. stop it.");
        }
    }
}
