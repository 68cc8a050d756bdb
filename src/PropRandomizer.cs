/*
 * Editor buttons that jitter yaw and uniform scale by up to randomizeAmount, either for this prop
 * or for every active PropRandomizer found.
 */
using UnityEngine;
using NaughtyAttributes;

public class PropRandomizer : MonoBehaviour
{
    public float randomizeAmount= 0.1f;

    [Button]
    public void RandomizeRotation()
    {
        // At 0.1 this adds up to ±36 degrees to the current yaw.
        transform.Rotate(0, randomizeAmount * Random.Range(-1f, 1f) * 360, 0);
    }

    [Button]
    public void RandomizeScale()
    {
        // At 0.1 the factor lies in [0.9, 1.1] and compounds with repeated presses.
        transform.localScale *= 1 + Random.Range(-1f, 1f) * randomizeAmount;
    }

    [Button]
    public void RandomizeAllRotations()
    {
        foreach (PropRandomizer prop in FindObjectsOfType<PropRandomizer>())
        {
            prop.RandomizeRotation();
        }
    }

    [Button]
    public void RandomizeAllScales()
    {
        foreach (PropRandomizer prop in FindObjectsOfType<PropRandomizer>())
        {
            prop.RandomizeScale();
        }
    }
}
