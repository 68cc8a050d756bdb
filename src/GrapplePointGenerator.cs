/*
 * Draws gizmo markers for every interval-th vertex of this object's mesh. Each marker is a small
 * sphere with a red ray along the vertex's world-space normal. Generate runs on every gizmo redraw
 * as well as from the editor button.
 */
using NaughtyAttributes;
using UnityEngine;

public class GrapplePointGenerator : MonoBehaviour
{
    public int interval = 8;
    private MeshFilter nettingMf = null;
    private Mesh nettingMesh = null;
    private void OnDrawGizmos()
    {
        Generate();
    }

    [Button("Generate Grapple Points")]
    public void Generate()
    {
        nettingMf = GetComponent<MeshFilter>();
        nettingMesh = nettingMf.sharedMesh;
        Vector3[] vertices = nettingMesh.vertices;
        int[] triangles = nettingMesh.triangles;
        Vector3[] normals = nettingMesh.normals;

        if (interval < 1) { interval = 1; }
        
        // With 10 vertices and interval 4, the loop visits vertices 0, 4 and 8.
        for (int i = 0; i < vertices.Length-1; i+= interval) 
        {
            Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, transform.TransformDirection(normals[i]));
            Vector3 pos = transform.TransformPoint(vertices[i]);
            Vector3 normal = transform.TransformDirection(normals[i]);
            Gizmos.DrawSphere(pos, 0.1f);
            Debug.DrawRay(pos, normal * 2, Color.red);
        }
    }
}
