// Stand-in for Unity's UnityEngine.Animations constraints (ParentConstraint, RotationConstraint, PositionConstraint, ConstraintSource): sources and settings kept as values; transforms are not driven.
using System;
using System.Collections.Generic;

namespace UnityEngine.Animations
{
    /// <summary>
    /// Sources and flags are only stored; no constraint moves its transform, and ConstraintSource
    /// lacks Unity's weight.
    /// </summary>
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
    }

    public abstract class ConstraintBase : Behaviour
    {
        List<ConstraintSource> sources = new List<ConstraintSource>();
        bool lockedValue;
        bool active;

        public bool locked
        {
            get => lockedValue;
            set => lockedValue = value;
        }

        public bool constraintActive
        {
            get => active;
            set => active = value;
        }

        public int sourceCount => sources.Count;

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            return sources.Count - 1;
        }

        public void RemoveSource(int index)
        {
            if (index < 0 || index >= sources.Count) throw new ArgumentOutOfRangeException(nameof(index));
            sources.RemoveAt(index);
        }
    }

    public sealed class ParentConstraint : ConstraintBase
    {
    }

    public sealed class RotationConstraint : ConstraintBase
    {
    }

    public sealed class PositionConstraint : ConstraintBase
    {
    }
}
