/*
 * Wraps GetComponentInParent in the Try pattern: it searches the given component's object and its
 * parents for a T and returns whether one was found.
 */
using System.Diagnostics.CodeAnalysis;

using UnityEngine;

namespace PelbeLia.Util
{
    [SuppressMessage("ReSharper", "CheckNamespace")]
    public static class ComponentHelper
    {
        public static bool TryGetComponentInParent<T>(Component obj, out T component) where T : Component
        {
            component = obj.GetComponentInParent<T>();
            return component != null;
        }
    }
}
