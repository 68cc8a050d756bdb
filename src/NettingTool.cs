/*
 * Declares an edit-mode component with no members, a serializable rope and netting material pair,
 * and an asset type that holds an array of those pairs.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NettingTool : MonoBehaviour
{

}

[System.Serializable]
public class NettingMaterialGroup
{
	public Material ropeMaterial;
	public Material nettingMaterial;
}


[CreateAssetMenu(fileName = "NettingToolMaterialSet", menuName = "NettingToolMaterialSet", order = 1)]
public class NettingMaterialsScrob : ScriptableObject
{
	/// <summary>
	/// Starts as an empty array, so a new asset has a list with no entries rather than null.
	/// </summary>
	public NettingMaterialGroup[] nettingMaterialGroups = new NettingMaterialGroup[0];
}
