/*
 * Like TrackParent, but detaches from its parent at Init and applies the recorded world offsets
 * only in FixedUpdate.
 */
using UnityEngine;

public class TrackParentClimbable : MonoBehaviour
{
    Vector3 posOffset;
    Vector3 rotOffset;
    Transform parentTransform;

    private bool initialized;

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        if (initialized) return;
        initialized = true;

        posOffset = transform.position - transform.parent.position;
        rotOffset = transform.eulerAngles - transform.parent.eulerAngles;
        parentTransform = transform.parent;
        // Once unparented, the parent's destruction no longer takes this object with it; the
        // component instead removes itself when the stored parent is gone.
        transform.parent = null;
    }

    void FixedUpdate()
    {
        if (parentTransform == null)
        {
            Destroy(this);
            return;
        }

        transform.position = parentTransform.position + posOffset;
        transform.eulerAngles = parentTransform.eulerAngles + rotOffset;
    }

    private void LateUpdate()
    {
        if (parentTransform == null)
        {
            Destroy(this);
        }
    }
}
