/*
 * Serializable pair of a shader property name and its float value.
 */
using UnityEngine;

[System.Serializable]
public class RenderProperty
{
	public string nameID;
	public float value;

	public RenderProperty(string nameID, float value)
    {
		this.nameID = nameID;
		this.value = value;
    }
}
