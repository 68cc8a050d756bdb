/*
 * On start or from an inspector button, sets a light's color to the negated HDR color, giving it
 * negative components.
 */
using UnityEngine;
using NaughtyAttributes;

public class negativelight : MonoBehaviour
{
    public Light light;

    [ColorUsage(true, true)]
    public Color negativeLightColor;
    void Start()
    {
        SetLight();
    }

    [Button()]
    void SetLight()
    {
        light.color = -1 * negativeLightColor;
    }

    
}
