using System.Collections;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using DG.Tweening;

public class PagurusEyeLook : MonoBehaviour
{
    public Enemy enemy;

    public MultiAimConstraint headLook;

    public Transform forwardLook;

    void OnEnable()
    {
        StartCoroutine(EyeLookRoutine());
    }

    /// <summary>
    /// Every 1 to 4 seconds, the aim target tweens over half a second to the teltavex target's center,
    /// or back to forwardLook. Disabling the object stops the loop.
    /// </summary>
    IEnumerator EyeLookRoutine()
    {
        while (true)
        {
            if (enemy.teltavexTarget)
            {
                headLook.transform.DOMove(enemy.teltavexTarget.GetCenter(), 0.5f);
            }
            else
            {
                headLook.transform.DOMove(forwardLook.position, 0.5f);
            }
            yield return new WaitForSeconds(Random.Range(1, 4f));
        }
    }

    protected void LateUpdate()
    {
        UpdateLook();
    }
    
    /// <summary>
    /// The weight eases toward 1 while a living target exists and toward 0 otherwise. At 60 fps
    /// each frame closes about 8% of the remaining gap.
    /// </summary>
    void UpdateLook()
    {
        if (enemy.teltavexTarget && !enemy.dead)
        {
            headLook.weight = Mathf.Lerp(headLook.weight, 1, Time.deltaTime * 5);

        }
        else
        {
            headLook.weight = Mathf.Lerp(headLook.weight, 0, Time.deltaTime * 5);
        }
    }
}
