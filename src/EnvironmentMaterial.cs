/*
 * Keeps a static registry from GameObject to its enabled EnvironmentMaterial, so lookups can
 * return an overriding material tag in place of the object's own tag.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

// Use this script to override an object's tag
public class EnvironmentMaterial : MonoBehaviour
{
    public static Dictionary<GameObject, EnvironmentMaterial> materials = new Dictionary<GameObject, EnvironmentMaterial>();

    [Tag]
    public string materialTag;

    void OnEnable()
    {
        // Dictionary.Add throws if another enabled instance already registered this GameObject.
        materials.Add(gameObject, this);
    }

    void OnDisable()
    {
        materials.Remove(gameObject);
    }

    public static string GetMaterialTag(GameObject g)
    {
        if (g == null)
            return "";

        if (materials.TryGetValue(g, out var mat))
            return mat.materialTag;

        // With no registered override, the GameObject's own tag is used.
        return g.tag;
    }

    public static EnvironmentMaterial GetMaterial(GameObject g)
    {
        if (!materials.ContainsKey(g))
            return null;

        return materials[g];
    }
}
