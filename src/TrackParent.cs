/*
 * Makes the object follow its parent by reapplying the position and Euler offsets recorded at
 * Init, in both FixedUpdate and LateUpdate.
 */
using UnityEngine;

public class TrackParent : MonoBehaviour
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
        // Guarded so an early call from elsewhere and the later Awake record the offsets once; a
        // parent must exist at that time.
        if (initialized) return;
        initialized = true;

        // This is a world-space offset added without rotation, so it does not swing around when
        // the parent turns.
        posOffset = transform.position - transform.parent.position;
        rotOffset = transform.eulerAngles - transform.parent.eulerAngles;
        parentTransform = transform.parent;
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
            return;
        }
        transform.position = parentTransform.position + posOffset;
        transform.eulerAngles = parentTransform.eulerAngles + rotOffset;
    }
}
