using UnityEngine;

/// <summary>
/// Uses a CullingGroup to disable and enable the target gameobject when its bounding sphere
/// around the offset point becomes invisible or visible to the camera.
/// </summary>
public class CustomObjectCulling : MonoBehaviour
{
    public bool useCullingDistance;
    public GameObject target;
    public Vector3 offset;
    public float cullingRadius = 10.0f;
    public float cullingDistance = 50.0f; // Use this length of render distance if culling distance is enabled.

    // Internal	stuff
    CullingGroup m_CullingGroup;
    Renderer[] m_ParticleRenderers;

    // Create CullingGroup here.
    void OnEnable()
    {
        // Set up culling groups.        
        if (m_CullingGroup == null)
        {
            // Only create the CullingGroup on first activation			
            {
                m_CullingGroup = new CullingGroup();
                m_CullingGroup.targetCamera = CameraController.instance.cam;
                // The sphere is placed once from the position at first enable and does not follow
                // later moves.
                m_CullingGroup.SetBoundingSpheres(new[] {new BoundingSphere(transform.position + offset, cullingRadius)});
                // Only the first sphere is tested.
                m_CullingGroup.SetBoundingSphereCount(1);
                // Optionally also use distance bands from the camera.
                if (useCullingDistance)
                {
                    m_CullingGroup.SetDistanceReferencePoint(CameraController.instance.cam.transform);
                    // Band changes also raise onStateChanged, which re-applies the current
                    // visibility.
                    m_CullingGroup.SetBoundingDistances(new float[] { cullingDistance });
                }
                // Hooked once. The initial cull that follows sets the target before any change
                // event arrives.
                m_CullingGroup.onStateChanged += OnStateChanged;
                // Do an initial cull.
                Cull(m_CullingGroup.IsVisible(0));
            }
        }
        // Re-enabling reuses the same group and sphere.
        m_CullingGroup.enabled = true;
    }

    // Disable CullingGroup here.
    void OnDisable()
    {
        if (m_CullingGroup != null)
            m_CullingGroup.enabled = false;
    }

    // Delete CullingGroup if this component is killed.
    void OnDestroy()
    {
        // A CullingGroup must be disposed explicitly to free it.
        if (m_CullingGroup != null)
            m_CullingGroup.Dispose();
    }

    // This is called from the Culling Group event whenever culling status changes.
    // Just toggle everything on or off for this component.
    void OnStateChanged(CullingGroupEvent sphere)
    {
        Cull(sphere.isVisible);
    }

    void Cull(bool visible)
    {
        // Toggles target, so target should not be this object. Disabling this object disables the
        // group and stops further events.
        target.SetActive(visible);
    }

    void OnDrawGizmos()
    {
        if (enabled)
        {
            Color colour = Color.yellow;
            // Gray while the sphere is reported invisible. Yellow otherwise, or before the first
            // enable.
            if (m_CullingGroup != null && m_CullingGroup.IsVisible(0) == false)
                colour = Color.gray;
            Gizmos.color = colour;
            Gizmos.DrawWireSphere(transform.position + offset, cullingRadius);
        }
    }
}
