/*
 * Holds netting and rope renderers set in the inspector, with one material for each group.
 */
using UnityEngine;

public class NettingAtlasCompatUtility : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer[] nettings;

    [SerializeField]
    private MeshRenderer[] ropes;

    [SerializeField]
    private Material nettingMaterial;

    [SerializeField]
    private Material ropeMaterial;
}
