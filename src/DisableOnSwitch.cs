/*
 * Holds two inspector flags; the class has only an empty Start and no other logic.
 */
using UnityEngine;

public class DisableOnSwitch : MonoBehaviour
{
    public bool actuallyEnableOnSwitch;
    public bool actuallyDestroy;

    void Start()
    {
    }
}
