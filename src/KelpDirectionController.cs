/*
 * Caches the object's rotation at Start in targetRotation. Update holds no code.
 */
using UnityEngine;

public class KelpDirectionController : MonoBehaviour
{
    [SerializeField]
    private float _KelpRotator_RotationSpeed = 1f;

    private Quaternion targetRotation;

    private void Start()
    {
        targetRotation = transform.rotation;
    }

    private void Update()
    {

    }
}
