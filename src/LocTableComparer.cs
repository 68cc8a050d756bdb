/*
 * Runs in edit mode too. The csv property loads its TextAsset from a fixed Resources path the
 * first time it is read with no value assigned.
 */
using UnityEngine;

[ExecuteAlways]
public class LocTableComparer : MonoBehaviour
{
    private TextAsset _csv;
    public TextAsset csv
    {
        get
        {
            // A failed load leaves the field null, so the load is tried again on the next read.
            if (_csv == null)
            {
                _csv = Resources.Load("Localization/Localized_Text") as TextAsset;
            }

            return _csv;
        }
        set { _csv = value; }
    }
}
