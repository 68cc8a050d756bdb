/*
 * Registers each duster with the manager while it is enabled, and fades its mesh out or in through
 * the _hide property block value when the manager calls Hide or Show.
 */
using System.Collections;
using UnityEngine;


public class FeatherDuster : MonoBehaviour
{
    private const string hide = "_hide";

    public MeshRenderer meshRenderer;
    private MaterialPropertyBlock mpb;

    [HideInInspector]
    public bool hidden;

    private void OnEnable()
    {
        mpb = new MaterialPropertyBlock();
        // Registration happens only here, so a duster enabled before the manager exists stays out
        // of the manager's set.
        if(FeatherDusterManager.instance)
        {
            FeatherDusterManager.instance.featherDusters.Add(this);
            // The dirty flag makes the manager abandon its current pass and take a fresh snapshot.
            FeatherDusterManager.FeatherDusterListDirty = true;
        }
    }

    private void OnDisable()
    {
        if(FeatherDusterManager.instance)
        {
            FeatherDusterManager.instance.featherDusters.Remove(this);
            FeatherDusterManager.FeatherDusterListDirty = true;
        }
    }

    public void Hide()
    {
        hidden = true;
        // Stopping the running fade keeps two routines from writing the block at once. The new
        // fade starts from its own end, 0 or 1, rather than from the current value.
        StopAllCoroutines();
        StartCoroutine(HideRoutine());
    }
    public void Show()
    {
        hidden = false;
        StopAllCoroutines();
        StartCoroutine(ShowRoutine());
    }

    private IEnumerator HideRoutine()
    {
        float dissolve = 0f;
        while (dissolve < 1f)
        {
            // At a rate of 8 per second, hiding takes about 0.125 s. The last step can overshoot
            // past 1.
            dissolve += Time.deltaTime * 8;
            mpb.SetFloat(hide, dissolve);
            meshRenderer.SetPropertyBlock(mpb);

            yield return null;
        }

    }
    private IEnumerator ShowRoutine()
    {
        float dissolve = 0f;
        while (dissolve < 1f)
        {
            // At a rate of 2 per second, showing takes about 0.5 s, four times slower than hiding.
            dissolve += Time.deltaTime * 2;
            mpb.SetFloat(hide, 1 - dissolve);
            meshRenderer.SetPropertyBlock(mpb);

            yield return null;
        }
    }
}
