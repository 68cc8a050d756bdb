/*
 * On Awake, this enables instancing on InstancedMaterial and spawns 1000 copies of Prefab in a
 * cube of half-size 4 centred at (0, 4, 0). Each copy gets a random _Color through its own
 * MaterialPropertyBlock.
 */
using UnityEngine;

public class SimpleGPUInstancingExample : MonoBehaviour
{
    public Transform Prefab;
    public Material InstancedMaterial;

    void Awake()
    {
        InstancedMaterial.enableInstancing = true;

        var Range = 4f;

        for (int i = 0; i < 1000; ++i)
        {
            var obj = Instantiate(Prefab, new Vector3(Random.Range(-Range, Range), Range + Random.Range(-Range, Range), Random.Range(-Range, Range)), Quaternion.identity);
            var block = new MaterialPropertyBlock();

            var color = new Color(Random.Range(0f, 1f), Random.Range(0, 1f), Random.Range(0, 1f));

            block.SetColor("_Color", color);

            obj.GetComponent<MeshRenderer>().SetPropertyBlock(block);
        }
    }
}
