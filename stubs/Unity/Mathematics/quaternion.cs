// Stand-in for Unity.Mathematics.quaternion: the few members the scripts use, converting to UnityEngine.Quaternion.
#pragma warning disable CS8981
using System;
using UnityEngine;

namespace Unity.Mathematics
{
    [Serializable]
    public struct quaternion
    {
        private Quaternion q;

        private quaternion(Quaternion q) { this.q = q; }

        public static readonly quaternion identity = new quaternion(Quaternion.identity);

        // Angles in radians, applied in the Z, X, Y order.
        public static quaternion Euler(Vector3 xyz) => new quaternion(Quaternion.Euler(xyz * Mathf.Rad2Deg));

        public static implicit operator Quaternion(quaternion q) => q.q;
    }
}
