/*
 * Component exposing one serialized reference to a post-processing volume.
 */
using UnityEngine.Rendering.PostProcessing;
using UnityEngine;

public class SceneObjRef : MonoBehaviour
{
    [SerializeField] public PostProcessVolume postProcessVolume;
}
