using UnityEngine;

public class MaterialReplacementSwitch : MonoBehaviour
{
    public Renderer mr;
    public Material[] switchMaterials;

    // Start is called before the first frame update
    void Start()
    {
        
    }
}
