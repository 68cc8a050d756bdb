/*
 * Spaces this object's children evenly along one of its axes, rerunning whenever dist is edited in
 * the Inspector.
 */
using NaughtyAttributes;
using UnityEngine;

public class NPCGridTool : MonoBehaviour
{
    [OnValueChanged("SetGrid")]
    public float dist;
    public enum Axis { X, Y, Z }
    public Axis axis;

    private Vector3 dir;
    
    public void SetGrid()
    {
        switch (axis) {
            case Axis.X:
                dir = transform.right;
                break;
            case Axis.Y:
                dir = transform.up;
                break;
            case Axis.Z:
                dir = transform.forward;
                break;
        }
        
        for(int i = 0; i < transform.childCount; i++)
        {
            // Child i sits at dist times i along dir; with dist 2, the fourth child is 6 units
            // out.
            transform.GetChild(i).transform.localPosition = dir * (dist * i);
        }
    }
}
