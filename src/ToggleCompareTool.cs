/*
 * Edit-mode inspector buttons that switch two lists of objects on or off together: both lists,
 * neither, or one list alone.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ToggleCompareTool : MonoBehaviour
{
    static ToggleCompareTool _tool;
    [SerializeField] private List<GameObject> groupA = new List<GameObject>();
    [SerializeField] private List<GameObject> groupB = new List<GameObject>();

    [Button("Enable All")]
    public void EnableAll()
    {
        // A null or destroyed entry throws here and leaves the remaining objects untouched.
        foreach (GameObject go in groupA)
        {
            go.SetActive(true);
        }
        foreach (GameObject go in groupB)
        {
            go.SetActive(true);
        }
    }

    [Button("Disable All")]
    void DisableAll()
    {
        foreach (GameObject go in groupA)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in groupB)
        {
            go.SetActive(false);
        }
    }

    [Button("Isolate Group A")]
    void IsolateA()
    {
        foreach (GameObject go in groupA)
        {
            go.SetActive(true);
        }
        foreach (GameObject go in groupB)
        {
            go.SetActive(false);
        }
    }
    [Button("Isolate Group B")]
    void IsolateB()
    {
        foreach (GameObject go in groupB)
        {
            go.SetActive(true);
        }
        foreach (GameObject go in groupA)
        {
            go.SetActive(false);
        }
    }

}
