/*
 * An asset, creatable from the Create menu, holding material sets, each just an array of
 * materials.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SMRBakeMaterialPallete", menuName = "SMRBakeMaterialPallete", order = 1)]
public class SMRBakeMaterialPalleteScrob : ScriptableObject
{
    public SMRBakeMaterialSet[] sMRBakeMaterialSets;
}

[System.Serializable]
public class SMRBakeMaterialSet
{
    public Material[] materials;
}
