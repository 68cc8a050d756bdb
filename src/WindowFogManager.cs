/*
 * Inspector buttons that toggle or randomize the first renderer of each LOD level across the
 * active WindowFogManagers in the scene; each instance needs an LODGroup.
 */
using NaughtyAttributes;
using UnityEngine;

public class WindowFogManager : MonoBehaviour
{
	public Material onOpaqueMaterial;
	public Material offOpaqueMaterial;

	[Button("Enable all WindowFogManagers")]
	protected void EnableAll()
	{
		// FindObjectsOfType skips inactive objects, so disabled windows are left alone.
		WindowFogManager[] components = Object.FindObjectsOfType<WindowFogManager>();
		foreach (WindowFogManager obj in components)
		{
			obj.EnableThis();
		}
	}

	[Button("Randomize All Fog Materials")]
	protected void RandomizeAll()
	{
		WindowFogManager[] array = Object.FindObjectsOfType<WindowFogManager>();
		for (int i = 0; i < array.Length; i++)
		{
			// A coin flip per window sets only LOD 0's first renderer, using the two materials of
			// the instance whose button was pressed.
			bool flag = Random.value >= 0.5f;
			LOD[] lODs = array[i].GetComponent<LODGroup>().GetLODs();
			if (flag)
			{
				lODs[0].renderers[0].sharedMaterial = onOpaqueMaterial;
			}
			else
			{
				lODs[0].renderers[0].sharedMaterial = offOpaqueMaterial;
			}
		}
	}

	protected void EnableThis()
	{
		LOD[] lODs = GetComponent<LODGroup>().GetLODs();
		// Only renderers[0] of each level is touched; other renderers keep their state.
		for (int i = 0; i < lODs.Length; i++)
		{
			lODs[i].renderers[0].enabled = true;
		}
	}

	[Button("Disable all WindowFogManagers")]
	protected void DisableAll()
	{
		WindowFogManager[] components = Object.FindObjectsOfType<WindowFogManager>();
		foreach (WindowFogManager obj in components)
		{
			obj.DisableThis();
		}
	}

	protected void DisableThis()
	{
		LOD[] lODs = GetComponent<LODGroup>().GetLODs();
		for (int i = 0; i < lODs.Length; i++)
		{
			lODs[i].renderers[0].enabled = false;
		}
	}
}
