/*
 * Minimal focus target for tests: it is always focusable and always has a view, and its center and
 * focus point both sit one unit above its transform; the inspector can set it to ignore line of
 * sight.
 */
using PelbeLia.Enemies;

using UnityEngine;

namespace PelbeLia.Tests
{
    public class FocusTargetStub : MonoBehaviour, IFocusTarget
    {
        public bool canBeFocused => true;

        public Vector3 GetCenter()
        {
            return transform.position + Vector3.up;
        }

        public Vector3 GetFocusPos(bool useOverride)
        {
            return GetCenter();
        }

        [field: SerializeField] public bool ignoreLineOfSight { get; private set; }
        public bool hasView => true;
    }
}
