/*
 * Every frame, copies weight into the sibling LimbIK solver's position weight, which Awake finds.
 */
using UnityEngine;

public class LimbIKHelper : MonoBehaviour
{
    public float weight;
    [HideInInspector]
    public RootMotion.FinalIK.LimbIK ik;
    void Awake()
    {
        ik = GetComponent<RootMotion.FinalIK.LimbIK>();
    }

    // Update is called once per frame
    void Update()
    {
        ik.solver.IKPositionWeight = weight;
    }
}
