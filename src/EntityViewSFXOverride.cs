/*
 * Keeps a table of sound-name swaps for the EntityView on the same GameObject and registers itself
 * as that view's SFXOverride. The view can then ask TryGetReplacement for a substitute sound.
 * Because of ExecuteAlways, the link made in Awake also happens in the editor.
 */
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;

[ExecuteAlways]
public class EntityViewSFXOverride : MonoBehaviour
{
    [System.Serializable]
    public class SFXOverride
    {
        public string original;
        public string replacement;
    }

    public SFXOverride[] overrides;

    [ReadOnly]
    [ValidateInput("viewLinked", "View is not linked!!!")]
    public EntityView view;

    private void Awake()
    {
        if (!viewLinked(view))
            LinkView();
    }

    /// <summary>
    /// Does a linear scan and returns the replacement of the first entry whose original matches
    /// exactly. Null means no override, so "Hit" is swapped only if some entry has original "Hit".
    /// </summary>
    public string TryGetReplacement(string original)
    {
        for (int i = 0; i < overrides.Length; i++)
        {
            var _o = overrides[i];
            if (_o.original == original)
                return _o.replacement;
        }
        return null;
    }

    private bool viewLinked(EntityView view)
    {
        // The view counts as linked only when it points back at this component, not merely when a
        // view is assigned.
        return view != null && view.SFXOverride == this;
    }

    public void LinkView()
    {
        view = GetComponent<EntityView>();
        view.SFXOverride = this;
    }
}
