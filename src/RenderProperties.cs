/*
 * Writes one named float to a renderer, either through the assigned EntityView or through a
 * property block on material slot matIndex. The renderer is found lazily among children and
 * cached; if none exists the component disables itself and logs an error.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RenderProperties : MonoBehaviour
{
    Renderer _mr;
    public Renderer mr
    {
        get
        {
            if (!_mr)
            {
                _mr = GetComponentInChildren<Renderer>();
            }
            if (!_mr)
            {
                enabled = false;
                Debug.LogError("No renderer on this!!!!!!", gameObject);
            }
            return _mr;
        }
    }

    public EntityView view;

    MaterialPropertyBlock _mpb;
    protected MaterialPropertyBlock mpb
    {
        get
        {
            if (_mpb == null)
            {
                // Created once and reused, so floats set earlier stay in the block.
                _mpb = new MaterialPropertyBlock();
            }
            return _mpb;
        }
    }
    
    public string nameID;
    public float value;
    public int matIndex;

    protected virtual void OnEnable()
    {
        SetProperty();
    }

    protected virtual void SetProperty()
    {
        if (view)
        {
            view.SetProperty(nameID, value);
        }
        else
        {
            mpb.SetFloat(nameID, value);
            // Without a renderer the value stays only in the block.
            if (!mr) return;
            mr.SetPropertyBlock(mpb, matIndex);
        }

    }
}
