/*
 * Drives a lip-flap animator float from an FMOD Studio global parameter: each LateUpdate reads the
 * parameter chosen in the dropdown and copies its value into the Animator.
 */
using System;
using UnityEngine;
using FMODUnity;
using NaughtyAttributes;

public class VoiceSync : MonoBehaviour
{
    Animator _anim;

    public Animator Anim
    {
        get
        {
            if (_anim == null)
            {
                _anim = GetComponent<Animator>();
            }
            return _anim;
        }
    }

    string[] fmodParamNames =
    {
        "Duchess_Speech",
        "Extras_Speech",
        "Firth_Speech",
        "Konche_Speech",
        "Voltai_Speech",
        "Kril_Speech",
        "Nemma_Speech",
        "Roland_Speech",
        "Tort_Speech",
        "Voltai_Speech",
    };
    [ReadOnly] public string animParamName = "LipFlap";
    /// <summary>
    /// Dropdown limits the Inspector choice to the names in fmodParamNames.
    /// </summary>
    [DropdownAttribute("fmodParamNames")] public string fmodParamName;
    [ReadOnly] public float fmodParam;
    [ReadOnly] public float oldParam;

    private void OnEnable()
    {
        _anim = GetComponent<Animator>();

        if (fmodParamName.Equals("Kril_Speech"))
        {
            // Only the Kril_Speech parameter sets animator layer 5 to full weight.
            _anim.SetLayerWeight(5, 1f);
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // FMOD returns the set value first and the final value second, so fmodParam holds the
        // final value passed on to the Animator.
        FMODUnity.RuntimeManager.StudioSystem.getParameterByName(fmodParamName, out oldParam, out fmodParam);
        _anim.SetFloat(animParamName, fmodParam);
    }
}
