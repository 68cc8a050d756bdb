/*
 * Each frame, moves every line point onto its matching target, so targets needs at least
 * positionCount entries; Awake replaces the serialized lr.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LineRendererController: MonoBehaviour
{
    [SerializeField] LineRenderer lr;
    [SerializeField] Transform[] targets;

    void Awake()
    {
        lr = GetComponent<LineRenderer>();
    }

    void Update()
    {
        for (int i = 0; i < lr.positionCount; i++)
        { 
            lr.SetPosition(i, targets[i].position);
        }
    }
}
