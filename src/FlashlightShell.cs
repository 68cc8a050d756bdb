/*
 * Shell that lights up when activated. Activate quickly fades up a light, the shell's subsurface
 * colour and a post-processing volume, and schedules Deactivate, which fades them back down more
 * slowly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class FlashlightShell : Shell
{
    private const string subSurfColorParam = "_SubsurfaceColor";
    public Light flashLight;
    public PostProcessVolume ppZone;

    [ColorUsage(false, true)]
    public Color litColor;

    public float lightTime = 5f;
    public float lightIntensity = 2f;

    private bool active;
    private bool semiActive;

    public AnimationCurve lightCurve;
    public AnimationCurve unlightCurve;

    protected override void OnEnable()
    {
        SetLightAmount(0);
        base.OnEnable();

    }

    public void Activate()
    {
        // Cancelling first makes repeated activations push the shutoff back, so the light goes out
        // lightTime seconds after the last call.
        CancelInvoke();
        Invoke("Deactivate", lightTime);

        // The glowstick sound plays only on the change from unlit to lit.
        if(!active)
            view.PlaySound("Environment/Glowstick");

        active = true;

        StopAllCoroutines();
        StartCoroutine(SetLightRoutine(1, lightCurve, .2f));
    }

    private IEnumerator SetLightRoutine(float endAmount, AnimationCurve curve, float time = 1)
    {
        // Starting from the volume's current weight lets an interrupted fade continue from its
        // present level.
        var startAmount = ppZone.weight;
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / time;
            SetLightAmount(Mathf.Lerp(startAmount, endAmount, curve.Evaluate(t)));
            yield return null;
        }
        // The last step can carry t past 1, so the end value is applied exactly afterwards.
        SetLightAmount(endAmount);
    }

    private void SetLightAmount(float f)
    {
        flashLight.intensity = lightIntensity * f;
        view.SetProperty(subSurfColorParam, Color.Lerp(Color.white, litColor, f));

        ppZone.weight = f;
        // At lightIntensity 2 and f 0.5 the light shines at 1; at 0.01 or below the volume object
        // is switched off.
        ppZone.gameObject.SetActive(f > .01f);
    }

    protected override void UpdateEntity()
    {
        base.UpdateEntity();
    }

    private void Deactivate()
    {
        active = false;
        semiActive = false;
        StopAllCoroutines();
        StartCoroutine(SetLightRoutine(0, unlightCurve, .75f));
    }
}
