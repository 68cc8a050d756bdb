/*
 * Passes renderer visibility callbacks to the nearest EntityView above it by setting
 * entityVisible. The parent view is looked up on the first callback and then cached.
 */
using NaughtyAttributes;
using System;
using UnityEngine;

public class EntityViewVisibilityHandler : MonoBehaviour
{
    [NonSerialized] public EntityView parentView;

    private void OnBecameInvisible()
    {
        if (!parentView)
            parentView = GetComponentInParent<EntityView>();
        parentView.entityVisible = false;
    }

    private void OnBecameVisible()
    {
        if (!parentView)
            parentView = GetComponentInParent<EntityView>();
        parentView.entityVisible = true;
    }
}
