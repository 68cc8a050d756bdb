/*
 * Button check that walks every object tagged Climbable and logs an error when the first
 * MeshCollider on it or its children is missing, has no mesh, or has a mesh that is not readable.
 */
using UnityEngine;
using NaughtyAttributes;
using Dreamteck.Splines;

public class NettingReadWriteTester : MonoBehaviour
{
    [Button("Check all climables in scene for Read/Write Meshes")]
    public void Check()
    {
        foreach (GameObject item in GameObject.FindGameObjectsWithTag("Climbable"))
        {

            MeshCollider meshCollider = item.GetComponentInChildren<MeshCollider>();
            if (!meshCollider)
            {
                PelbeLia.Teltavex.LogError("AHHH!!!! climable object " + item.name + "(child of " + item.transform.parent.gameObject.name + ")  needs to have a mesh collder!");
                // break ends the whole scan, so objects after the first one without a collider are
                // not checked.
                break;
            }
            else  if (!meshCollider.sharedMesh)
            {
                PelbeLia.Teltavex.LogError("AHHH!!! climable object " + item.name + "(child of " + item.transform.parent.gameObject.name + ") has a mesh collider with no mesh assined!");
                // As with a missing collider, the break stops the scan at this object.
                break;
            }
            if (meshCollider && !meshCollider.sharedMesh.isReadable)
            {
                PelbeLia.Teltavex.LogError("AAHH!!!! climbable object " + item.name + "(child of " + item.transform.parent.gameObject.name + ") 's mesh, " + meshCollider.sharedMesh.name + " needs to be read writable!");
            }
        }
    }
}
