/*
 * An empty edit-mode component plus a serializable group record that links an SMR object to its
 * baked object, with a name and collision choice.
 */
using NaughtyAttributes;
using UnityEngine;

[ExecuteInEditMode]
public class SMRBakeTool : MonoBehaviour
{
}

[System.Serializable]
public class SMRBakeGroup
{
    public GameObject groupSMRObject;
    public GameObject groupBakedObject;

    public string groupName = "group";

    public enum CollisionSetting
    {
        None,
        ConvexMesh,
        ConcaveMesh
    };

    public CollisionSetting collisionSetting;
}
