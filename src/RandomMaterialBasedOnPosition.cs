/*
 * Picks a variant from the object's world position, either by activating one child or by giving
 * several renderers one material and optionally picking a mesh. The pick is made once in Start,
 * and only when a GameManager instance exists.
 */
using UnityEngine;
using NaughtyAttributes;

public class RandomMaterialBasedOnPosition : MonoBehaviour
{
    public bool useRandomChild;

    [ShowIf("useRandomChild")]
    public GameObject[] childOptions;

    [HideIf("useRandomChild")]
    public Material[] materialOptions;

    [HideIf("useRandomChild")]
    public Renderer mainRenderer;

    [HideIf("useRandomChild")]
    public Renderer[] addtlRenderers;

    public bool alsoConsiderTime;

    bool randomHasBeenSet = false;

    [HideIf("useRandomChild")]
    public bool alsoRandomizeMesh;
    [HideIf("useRandomChild")]
    public Mesh[] meshOptions;
    [HideIf("useRandomChild")]
    public MeshFilter mainMesh;

    void Start()
    {
        if(!randomHasBeenSet && GameManager.instance)
        {
            randomHasBeenSet = true;
            // Position (1, 2, 0.5) sums to 3.5, and 3.5 × 1233 rounds to 4316; with three
            // materials, 4316 % 3 selects the third one.
            int index = Mathf.Abs(Mathf.RoundToInt(((alsoConsiderTime ? Time.time : 0) + transform.position.x + transform.position.y + transform.position.z) * 1233));

            if (useRandomChild)
            {
                for (int i = 0;i < childOptions.Length; i++)
                {
                    if(childOptions[i] != null)
                        childOptions[i].SetActive(false);
                }
                childOptions[index % childOptions.Length].SetActive(true);
            }
            else
            {
                mainRenderer.sharedMaterial = materialOptions[index % materialOptions.Length];
                if (addtlRenderers.Length > 0)
                {
                    for (int i = 0; i < addtlRenderers.Length; i++)
                    {
                        addtlRenderers[i].sharedMaterial = mainRenderer.sharedMaterial;
                    }
                }
                if (alsoRandomizeMesh)
                {
                    // Seeding with the index makes the mesh pick repeatable for the same position,
                    // and also resets Unity's shared random state for later callers.
                    Random.InitState(index);
                    mainMesh.sharedMesh = meshOptions[Random.Range(0, meshOptions.Length)];
                }
            }
        }
    }
}
