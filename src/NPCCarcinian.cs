/*
 * Tints a character's renderer through a MaterialPropertyBlock that carries body and clothes hue,
 * saturation and value offsets under two shader property names. It also drives the Animator with a
 * random cycle offset, a size index and a female flag. Start applies the colours and the pupil
 * dilation, and OnValidate reruns Start in play mode or when validate is ticked, so inspector
 * edits show at once. Two editor buttons adjust every NPCCarcinian in the loaded scenes.
 */
using UnityEngine;
using NaughtyAttributes;

public class NPCCarcinian : MonoBehaviour
{
    public enum BodyType
    {
        Babby = 0, Baby = 1, Football = 2, Default = 3, Tall = 4
    }
    
    public Animator anim;
    public bool female = false;
    public BodyType bodySize;
    /// <summary>
    /// nameID and nameID2 are the shader vector property names that receive the body and clothes
    /// colours; Start passes them straight to SetVector.
    /// </summary>
    public string nameID;
    public string nameID2;
    [Range(0f,1f)] public float bodyHue;
    [Range(-1f,1f)] public float bodySaturation;
    [Range(-1f,1f)] public float bodyValue;
    [Range(0f,1f)] public float clothesHue;
    [Range(-1f,1f)] public float clothesSaturation;
    [Range(-1f,1f)] public float clothesValue;
    public int matIndex = 0;
    public Renderer mr;
    protected MaterialPropertyBlock mpb;
    public bool validate;
    public EyeTracker eyeTracker;
    [Range(0f, 1f)]
    public float pupilDilation = 1;

    void Start()
    {
        if (!anim)
        {
            anim = GetComponent<Animator>();
        }

        if (mr == null)
        {
            mr = GetComponent<Renderer>();
        }

        mpb = new MaterialPropertyBlock();

        // The three channels pack as (hue, saturation, value), and the fourth component is left at
        // 0.
        mpb.SetVector(nameID, new Vector4(bodyHue, bodySaturation, bodyValue));
        mpb.SetVector(nameID2, new Vector4(clothesHue, clothesSaturation, clothesValue));
        // Material index 0 means the block reaches only the renderer's first material slot.
        mr.SetPropertyBlock(mpb, 0);

        if (eyeTracker)
        {
            eyeTracker.pupilDilation = pupilDilation;
        }
    }


    /// <summary>
    /// On the first enable this runs before Start, so anim is looked up here if unassigned.
    /// </summary>
    void OnEnable()
    {
        if (!anim)
        {
            anim = GetComponent<Animator>();
        }

        if (Application.isPlaying)
        {
            anim.SetFloat("CycleOffset", Random.value);
            // Size receives the raw enum index from 0 to 4; for example, Tall sends 4.
            anim.SetFloat("Size", (int)bodySize );
            // Female is only ever set to true here, so a false value leaves the Animator's
            // existing value in place.
            if (female)
            {
                anim.SetBool("Female", female);
            }
        }
    }

    void OnValidate()
    {
        if (Application.isPlaying || validate)
        {
            Start();
        }
    }

    [Button()]
    void SetMinimum()
    {
        var carcs = FindObjectsOfType<NPCCarcinian>();

        foreach (NPCCarcinian carc in carcs)
        {
            // Raises any dilation below 0.3 to exactly 0.3 and leaves higher values alone. Only
            // the field changes; the eye tracker gets the new value when Start runs again.
            if (carc.pupilDilation < 0.3f)
            {
                carc.pupilDilation = Mathf.Max(carc.pupilDilation, 0.3f);
            }
        }
    }
    
    [Button()]
    void SetMinimumSaturation()
    {
        var carcs = FindObjectsOfType<NPCCarcinian>();

        foreach (NPCCarcinian carc in carcs)
        {
            // Pulls positive body saturation down to 0 and keeps negative values as they are.
            if (carc.bodySaturation > 0)
            {
                carc.bodySaturation = 0f;
            }
        }
    }
}
