/*
 * Inspector button bound to PrintName, with a field for choosing a script.
 */
using UnityEngine;
using NaughtyAttributes;
public class GetAssemblyQualifiedName : MonoBehaviour
{
    public MonoBehaviour scriptToCheck;
    [Button("Print Name")]
    public void PrintName()
    {
    }
}
