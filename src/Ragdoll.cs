/*
 * On enable, becomes the static activeDoll, replacing any earlier one, and refreshes its costume
 * if a helper is set.
 */
using UnityEngine;
using NaughtyAttributes;

public class Ragdoll : MonoBehaviour
{
    public static Ragdoll activeDoll;
    public CostumeHelper costumeHelper;
    public Transform center;
    public Transform shell;

    void OnEnable()
    {
        activeDoll = this;
        if (costumeHelper)
        {
            costumeHelper.UpdateCostume();
        }
    }
}
