/*
 * Each frame clears blend shape 0 on every entrance mesh. It then sets the shape to
 * headEnteringValue on the entrance nearest the head and to value on the entrance indexed by
 * voltai.currentPosition.
 */
using UnityEngine;

public class TrashEntrances : MonoBehaviour
{
    public float value;
    public float headEnteringValue;
    public SkinnedMeshRenderer[] entrances;
    public Voltai voltai;
    public Transform voltaiHead;

    // Update is called once per frame
    void Update()
    {
        float nearestDist = 1000000f;
        int nearestStrengthIndex = -1;

        for (int id = 0; id < entrances.Length; id++)
        {
            entrances[id].SetBlendShapeWeight(0, 0);
            float dist = Vector3.Distance(entrances[id].transform.position, voltaiHead.position);
            if (dist < nearestDist)
            {
                nearestDist = dist;
                nearestStrengthIndex = id;
            }
        }

        entrances[nearestStrengthIndex].SetBlendShapeWeight(0, headEnteringValue);

        // This runs last, so value wins when both refer to the same entrance.
        entrances[voltai.currentPosition].SetBlendShapeWeight(0, value);
    }
}
