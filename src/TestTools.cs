/*
 * Two debug helpers that run in edit and play mode. TestBlock writes its rounded local scale per
 * axis into TextMeshPro labels and can tween upward; TestRamp labels its Z rotation.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

[ExecuteAlways]
public class TestBlock : MonoBehaviour
{
    public TextMeshPro[] tmpX, tmpY, tmpZ;

    private void Update()
    {
        for (int i = 0; i < tmpX.Length; i++)
        {
            int ix = Mathf.RoundToInt(transform.localScale.x);
            tmpX[i].text = ix.ToString();
        }
        for (int i = 0; i < tmpY.Length; i++)
        {
            int iy = Mathf.RoundToInt(transform.localScale.y);
            tmpY[i].text = iy.ToString();
        }

        for (int i = 0; i < tmpZ.Length; i++)
        {
            int iz = Mathf.RoundToInt(transform.localScale.z);
            tmpZ[i].text = iz.ToString();
        }
    }

    [ContextMenu("Tween")]
    public void Tween()
    {
        // Moves 10 units up in world space over 3 seconds with DOTween.
        transform.DOMove(transform.position + Vector3.up * 10f, 3f);
    }
}
[ExecuteAlways]
public class TestRamp : MonoBehaviour
{

    TextMeshPro tmp;
    private void Update()
    {
        if (!tmp) tmp = GetComponentInChildren<TextMeshPro>();

        if (tmp)
        {
            int zRot = Mathf.RoundToInt(transform.eulerAngles.z);

            // eulerAngles lies from 0 up to 360, so an angle like 359.7 rounds to 360 and is shown
            // as 0.
            if (zRot == 360) zRot = 0;

            tmp.text = (zRot).ToString();
        }
    }
}
