/*
 * Inspector buttons, through NaughtyAttributes, for placing props. Ground moves the object to the
 * first hit on layers within 100 units straight below it, or leaves it in place if nothing is hit.
 * RandomizeRotation adds a random 0–360° turn about its local Y axis, and the All versions repeat
 * these on every active PropHelper.
 */
using NaughtyAttributes;
using UnityEngine;

public class PropHelper : MonoBehaviour
{
    public LayerMask layers;
    [Button]
    public void Ground()
    {
        RaycastHit result = new RaycastHit();

        if (Physics.Raycast(transform.position, Vector3.down, out result, 100, layers.value))
        {
            transform.position = result.point;
        }
    }
    
    [Button]
    public void RandomizeRotation()
    {
        transform.Rotate(0, Random.value * 360, 0);
    }

    [Button]
    public void GroundAll()
    {
        foreach (PropHelper helper in FindObjectsOfType<PropHelper>())
        {
            helper.Ground();
        }
    }
    
    [Button]
    public void RandomizeRotationAll()
    {
        foreach (PropHelper helper in FindObjectsOfType<PropHelper>())
        {
            helper.RandomizeRotation();
        }
    }
}
