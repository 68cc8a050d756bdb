/*
 * Inspector buttons for trying camera shakes: Shake uses shakeAmount, Shake1 to Shake10 use fixed
 * strengths 1, 3, 5 and 10, and Quake calls Earthquake with quakeAmount and 5.
 */
using UnityEngine;
using NaughtyAttributes;

public class TestScreenshake : MonoBehaviour
{
    public float shakeAmount = 1f;
    public float quakeAmount = 5f;

    [Button]
    public void Shake()
    {
        CameraController.instance.Shake(shakeAmount);
    }

    [Button]
    public void Shake1()
    {
        CameraController.instance.Shake(1);
    }

    [Button]
    public void Shake3()
    {
        CameraController.instance.Shake(3);
    }

    [Button]
    public void Shake5()
    {
        CameraController.instance.Shake(5);
    }

    [Button]
    public void Shake10()
    {
        CameraController.instance.Shake(10);
    }

    [Button]
    public void Quake()
    {
        CameraController.instance.Earthquake(quakeAmount, 5f);
    }
}
