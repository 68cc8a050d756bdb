/*
 * Spins the object each physics step by rotation times speed, in degrees per second.
 */
using UnityEngine;
using DG.Tweening;

public class Rotate : MonoBehaviour
{
    public Vector3 rotation;
    public float speed = 10f;

    private void FixedUpdate()
    {
        transform.localRotation *= Quaternion.Euler(rotation * speed * Time.fixedDeltaTime);
    }
}
