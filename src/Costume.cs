/*
 * A Unity asset, made from the Game Data menu, that holds a costume's mesh, materials, poncho
 * settings and bleached material, grouped into inspector boxes by NaughtyAttributes.
 */
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Costume")]
public class Costume : ScriptableObject
{
    [BoxGroup("Main")]
    public Mesh skinnedMesh;
    
    [BoxGroup("Main")]
    public Material[] materials;


    [BoxGroup("Poncho")]
    public bool useDefaultPoncho;

    /// <summary>
    /// The inspector hides this field while useDefaultPoncho is ticked.
    /// </summary>
    [HideIf(nameof(useDefaultPoncho))]
    [BoxGroup("Poncho")]
    public GameObject poncho;
    
    [BoxGroup("Poncho")]
    public Material ponchoMaterial;

    [BoxGroup("Poncho")]
    public bool showPoncho;
    
    [BoxGroup("Bleached")]
    public Material bleachedMaterial;

    [BoxGroup("Bleached")]
    public int bleachedMaterialIndex;
}
