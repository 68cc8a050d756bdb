/*
 * Button action that gathers every MeshFilter in the scene, keeps the first one for each distinct
 * mesh, and sorts the kept list by triangle index count, largest first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NaughtyAttributes;

public class MeshPolyCountChecker : MonoBehaviour
{
    private List<MeshFilter> meshList = new List<MeshFilter>();

    [Button()]
    void Check()
    {
        meshList.Clear();
        MeshFilter[] meshes = FindObjectsOfType<MeshFilter>();
        for (int i = 0; i < meshes.Length; i++)
        {
            bool matchFound = false;
            for (int n = 0; n < meshList.Count; n++)
            {
                // Two meshes count as the same only if both name and index count match;
                // triangles.Length holds three indices per triangle.
                if (meshes[i].sharedMesh.name == meshList[n].sharedMesh.name &&
                    meshes[i].sharedMesh.triangles.Length == meshList[n].sharedMesh.triangles.Length)
                {
                    matchFound = true;
                }
            }
            if (!matchFound)
            {
                meshList.Add(meshes[i]);
            }
        }
        meshList = meshList.OrderByDescending(m => m.sharedMesh.triangles.Length).ToList();
    }
}
