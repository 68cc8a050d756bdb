// Stand-in for Boing Kit (BoingKit.BoingBones, ConditionalFieldAttribute): the wobble component is only enabled or disabled here.
using System;
using UnityEngine;

namespace BoingKit
{
    public class BoingBones : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ConditionalFieldAttribute : Attribute
    {
        public readonly string PropertyToCheck;
        public readonly object[] CompareValues;

        public ConditionalFieldAttribute(string propertyToCheck, params object[] compareValues)
        {
            PropertyToCheck = propertyToCheck;
            CompareValues = compareValues;
        }
    }
}
